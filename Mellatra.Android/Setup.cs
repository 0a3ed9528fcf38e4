/*
 * Configures MvvmCross for the Android app. It registers the platform services, sets up the
 * certificate callback and dialogs, provides a custom view presenter, adds custom binding targets,
 * and lists the assemblies searched for view types. The framework calls these overrides during
 * startup. CreateApp registers services before returning Core.App, so they can be resolved once
 * the app starts.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Reflection;
using Android.Content;
using Mellatra.Android.Bindings;
using Mellatra.Android.Override;
using Mellatra.Android.Services;
using Mellatra.Android.Views;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Services;
using Mellatra.SharedLib;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Plugins.Email;

namespace Mellatra.Android
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext)
            : base(applicationContext)
        {
            
        }
        
        protected override Cirrious.MvvmCross.ViewModels.IMvxApplication CreateApp()
        {
            // The added callback accepts a server certificate only when no SSL policy errors are
            // reported.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            
            Mvx.RegisterSingleton<IFileService>(new FileServiceImpl());
            Mvx.RegisterSingleton<IFileViewerService>(new FileViewerServiceImpl(this.ApplicationContext));
            // This is registered as a factory, so the service is built on first resolve;
            // IHttpService must already be registered by then.
            Mvx.RegisterSingleton<IGeoDispatchService>(() => new GeoDispatchService(this.ApplicationContext, Mvx.Resolve<IHttpService>(), AppGlobal.SettingsProvider));
            Mvx.RegisterSingleton<ILocaleService>(new LocaleServiceImpl());
            
            Mvx.RegisterSingleton<IMvxComposeEmailTask>(new PeltatixComposeEmailTask()); // Override MvxComposeEmailTask

            // UserDialogs gets a delegate rather than an activity, so each dialog uses whatever
            // activity is current at that moment.
            Acr.UserDialogs.UserDialogs.Init(() => UiHelper.CurrentActivity);
            
            return new Core.App();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new CustomPresenter();
            // The same presenter instance is exposed as ICustomPresenter, so code that resolves it
            // drives the active presenter.
            Mvx.RegisterSingleton<ICustomPresenter>(presenter);
            return presenter;
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.TextView>("DrawableName", textView => new TextViewBackgroundCustomBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.TextView>("TextFormat", textView => new TextViewFormattedTextCustomBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.EditText>("Editable", editText => new EditTextEditableCustomBinding(editText)));
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.EditText>("FocusText", editText => new EditTextFocusChangeTextCustomBinding(editText)));
            // "TintColor" is registered for both Drawable and ImageView; which binding is used
            // depends on the target's type.
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Graphics.Drawables.Drawable>("TintColor", drawable => new DrawableTintCustomBinding(drawable)));
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.ImageView>("TintColor", imageView => new ImageViewTintCustomBinding(imageView)));
        }

        protected override IList<Assembly> AndroidViewAssemblies
        {
            get
            {
                // Extends the base list instead of replacing it, so the framework's own view
                // assemblies are still searched when layouts name view types.
                var list = base.AndroidViewAssemblies;
                list.Add(GetType().Assembly); // add the Android project's assembly 
                list.Add(typeof(RatingView).Assembly);
                list.Add(typeof(VerticalTextView).Assembly);
                list.Add(typeof(AndroidX.ViewPager.Widget.ViewPager).Assembly);
                
                return list;
            }
        }
    }
}
