// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.ViewModels: string bundles and the by-convention life-cycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Cirrious.MvvmCross.Platform;

namespace Cirrious.MvvmCross.ViewModels
{
	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
		void Write(object toStore);
		T Read<T>() where T : new();
		object Read(Type type);
	}

	/// <summary>A string-to-string dictionary; Write/Read copy an object's simple properties in and out.</summary>
	public class MvxBundle : IMvxBundle
	{
		public MvxBundle()
			: this(null)
		{
		}

		public MvxBundle(IDictionary<string, string> data)
		{
			Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
		}

		public IDictionary<string, string> Data { get; private set; }

		public void Write(object toStore)
		{
			foreach (var pair in toStore.ToSimplePropertyDictionary())
				Data[pair.Key] = pair.Value;
		}

		public T Read<T>() where T : new()
		{
			return Data.Read<T>();
		}

		public object Read(Type type)
		{
			return Data.Read(type);
		}
	}

	public static class MvxViewModelExtensions
	{
		public static IMvxBundle SaveStateBundle(this IMvxViewModel viewModel)
		{
			var bundle = new MvxBundle();
			viewModel.SaveState(bundle);
			return bundle;
		}

		/// <summary>
		/// Calls every public instance method of that name: a single IMvxBundle parameter gets the bundle, a
		/// single parameter of a non-simple type gets an object read from the bundle, otherwise each
		/// parameter gets the bundle value of its name converted to its type.
		/// </summary>
		public static void CallBundleMethods(this object target, string methodName, IMvxBundle bundle)
		{
			var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == methodName && !m.IsAbstract && !m.IsGenericMethodDefinition)
				.ToList();
			foreach (var method in methods)
			{
				var parameters = method.GetParameters();
				object[] arguments;
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(IMvxBundle))
					arguments = new object[] { bundle };
				else if (parameters.Length == 1 && !MvxStringToTypeParser.TypeSupported(parameters[0].ParameterType))
					arguments = new[] { bundle.Read(parameters[0].ParameterType) };
				else
					arguments = bundle.Data.CreateArgumentList(parameters, target.GetType().Name + "." + methodName).ToArray();
				Invoke(method, target, arguments);
			}
		}

		internal static IEnumerable<object> CallSaveStateMethods(this object target)
		{
			var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == "SaveState" && m.GetParameters().Length == 0 && m.ReturnType != typeof(void))
				.ToList();
			foreach (var method in methods)
			{
				var saved = Invoke(method, target, new object[0]);
				if (saved != null)
					yield return saved;
			}
		}

		private static object Invoke(MethodInfo method, object target, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
