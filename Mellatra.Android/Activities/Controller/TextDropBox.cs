using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.Controller
{
    /// <summary>
    /// 재사용 가능한 텍스트 상자를 제공하는 사용자 정의 컨트롤입니다. 이 컨트롤은 텍스트 상자의 제목, 텍스트 및 선택적 종료 텍스트를 표시하는데 사용될 수 있습니다.
    /// </summary>
    public class TextDropBox : RelativeLayout
    {
        #region Define Control
        /// <summary>
        /// 텍스트 드롭 상자의 제목을 표시
        /// </summary>
        private TextView textBoxTitle;
        /// <summary>
        /// 텍스트 드롭 상자의 텍스트를 표시
        /// </summary>
        private TextView textBoxText;
        /// <summary>
        /// 텍스트 드롭 상자의 종료 텍스트를 표시
        /// </summary>
        private EditText textExitText;
        /// <summary>
        /// 텍스트 드롭 상자의 드롭 이미지 표시
        /// </summary>
        private ImageView textDropImage;
        /// <summary>
        /// 텍스트 상자와 연동된 스피너 컨트롤
        /// </summary>
        private Spinner spinner;
        /// <summary>
        /// 텍스트 상자 클릭 시 실행할 사용자 정의 이벤트 핸들러
        /// </summary>
        private EventHandler customEventHandler;
        #endregion

        /// <summary>
        /// TextDropBox 인스턴스 생성 및 초기화
        /// </summary>
        /// <param name="context"></param>
        public TextDropBox(Context context) : this(context, null) { }
        /// <summary>
        /// Chains down with defStyle 0, so every managed constructor runs the inflate below.
        /// </summary>
        public TextDropBox(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextDropBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Inflated into this control, so the layout's children become its own. The lookups
            // below must come after this call.
            LayoutInflater.FromContext(context).Inflate(Resource.Layout.custom_textdropbox_layout, this);

            textBoxText = FindViewById<TextView>(Resource.Id.textBoxText);
            textBoxTitle = FindViewById<TextView>(Resource.Id.textBoxTitle);
            textExitText = FindViewById<EditText>(Resource.Id.textExitText);
            textDropImage = FindViewById<ImageView>(Resource.Id.textDropImage);

            // Default click opens the spinner. SetupCustomTextBoxClick swaps this handler out.
            textBoxText.Click += OnTextBoxTextClick;
        }
        /// <summary>
        /// Used when the runtime wraps an existing Java instance; nothing is inflated and the child
        /// fields stay null on this path.
        /// </summary>
        protected TextDropBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        #region Prepare Control
        /// <summary>
        /// 컨트롤 리소스 해제 시 호출되는 메서드
        /// - 텍스트 상자 클릭 이벤트 핸들러 해제
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Detaches whichever handler is attached: the custom one if one was set, otherwise the
            // default.
            if (disposing)
            {
                if (customEventHandler != null)
                {
                    textBoxText.Click -= customEventHandler;
                }
                else
                {
                    textBoxText.Click -= OnTextBoxTextClick;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Setting Property
        /// <summary>
        /// 텍스트 상자의 텍스트 속성
        /// </summary>
        public string BoxText
        {
            get 
            {
                return textBoxText.Text;
            }
            set 
            {
                textBoxText.Text = value;
            }
        }
        /// <summary>
        /// 텍스트 상자의 제목 속성
        /// </summary>
        public string BoxTitle
        {
            get 
            {
                return textBoxTitle.Text;
            }
            set 
            {
                textBoxTitle.Text = value;
            }
        }
        /// <summary>
        /// 텍스트 상자의 종료 텍스트 속성
        /// </summary>
        public string ExitText
        {
            get 
            {
                return textExitText.Text;
            }
            set 
            {
                textExitText.Text = value;
            }
        }
        /// <summary>
        /// 한 줄로 표시 여부
        /// </summary>
        public bool ExitTextSingleLine
        {
            get
            {
                // Reflects the current line count, not the last value passed to the setter.
                return textExitText.LineCount == 1;
            }
            set 
            { 
                textExitText.SetSingleLine(value); 
            }
        }
        /// <summary>
        /// 텍스트 상자의 접근성 설명 속성
        /// </summary>
        public string BoxTextContentDescription
        {
            get
            {
                return textBoxText.ContentDescription;
            }
            set
            {
                textBoxText.ContentDescription = value;
            }
        }
        /// <summary>
        /// 종료 텍스트 상자의 접근성 설명 속성
        /// </summary>
        public string ExitTextContentDescription
        {
            get
            {
                return textExitText.ContentDescription;
            }
            set
            {
                textExitText.ContentDescription = value;
            }
        }
        /// <summary>
        /// 드롭 이미지 리소스 ID 
        /// </summary>
        public int DropImageResource
        {
            // Write-only; there is no way to read the image back.
            set
            {
                textDropImage.SetImageResource(value);
            }
        }
        #endregion

        #region Control Visibility
        /// <summary>
        ///종료 텍스트의 표시 여부 
        /// </summary>
        public Boolean ShowExitText
        {
            get 
            {
                return textExitText.Visibility == ViewStates.Visible;
            }
            set 
            {
                // Gone rather than Invisible, so a hidden part frees its space in the layout.
                textExitText.Visibility = value ? ViewStates.Visible : ViewStates.Gone; 
            }
        }
        /// <summary>
        /// 텍스트 상자의 표시 여부 
        /// </summary>
        public Boolean ShowBoxText
        {
            get
            {
                return textBoxText.Visibility == ViewStates.Visible;
            }
            set
            {
                textBoxText.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        /// <summary>
        /// 상자 제목의 표시 여부  
        /// </summary>
        public Boolean ShowBoxTitle
        {
            get
            {
                return textBoxTitle.Visibility == ViewStates.Visible;
            }
            set
            {
                textBoxTitle.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        /// <summary>
        /// 드롭 이미지의 표시 여부
        /// </summary>
        public Boolean ShowDropImage
        {
            get
            {
                return textDropImage.Visibility == ViewStates.Visible;
            }
            set
            {
                textDropImage.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        /// <summary>
        /// 오류 모드 설정 및 확인
        /// </summary>
        public Boolean ErrorMode
        {
            get
            {
                // Read back from the title color. Any code that sets the title to the error color
                // makes this true.
                return textBoxTitle.CurrentTextColor == Resources.GetColor(Resource.Color.textbox_error_color);
            }
            set
            {
                if (value)
                {
                    textBoxTitle.SetTextColor(Resources.GetColor(Resource.Color.textbox_error_color));
                    // Entering error mode also moves focus to the box text.
                    textBoxText.RequestFocus();
                }
                else
                {
                    // Leaving error mode always sets black, whatever color the layout gave the
                    // title.
                    textBoxTitle.SetTextColor(global::Android.Graphics.Color.Black);
                }
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// 텍스트 상자의 선택 이벤트 핸들러 설정 
        /// </summary>
        public Spinner Spinner
        {
            get 
            { 
                return spinner; 
            }
            set 
            {
                spinner = value;
                // A null value throws here. Each assignment adds another handler and none is
                // removed, so assigning the same spinner twice mirrors the selection twice.
                spinner.ItemSelected += (sender, args) =>
                {
                    // Selection events, including the initial one, leave the text alone until
                    // ShowDefaultSelectedItem is turned on.
                    if (ShowBoxText && ShowDefaultSelectedItem)
                    {
                        // The shown text is the item's ToString result.
                        textBoxText.Text = spinner.SelectedItem.ToString();
                    }
                };
            }
        }
        /// <summary>
        /// 선택된 항목을 기본으로 표시할지 여부
        /// </summary>
        public Boolean ShowDefaultSelectedItem 
        {
            set; get;
        }

        /// <summary>
        /// 스피너 선택 비활성화 여부
        /// </summary>
        public Boolean DisableSpinnerSelection 
        {
            get; set; 
        }
        /// <summary>
        /// 텍스트 상자 클릭 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnTextBoxTextClick(object sender, EventArgs eventArgs)
        {
            // With no spinner, an empty adapter or selection disabled, the click does nothing.
            if (Spinner != null && Spinner.Adapter != null && Spinner.Adapter.Count > 0 && !DisableSpinnerSelection)
            {
                Spinner.PerformClick();
                // On the first open, mirroring is turned on and the current selection is copied at
                // once. Picking the already-selected item raises no ItemSelected.
                if (!ShowDefaultSelectedItem)
                {
                    ShowDefaultSelectedItem = true;
                    textBoxText.Text = spinner.SelectedItem.ToString();
                }
            }
        }

        /// <summary>
        /// 사용자 정의 클릭 이벤트 핸들러 설정
        /// </summary>
        /// <param name="customClickHandler">사용자 정의 클릭 이벤트 핸들러</param>
        public void SetupCustomTextBoxClick(EventHandler customClickHandler)
        {
            // Only the default handler is removed. Calling this again leaves the earlier custom
            // handler attached, and Dispose removes only the latest one.
            textBoxText.Click -= OnTextBoxTextClick;
            this.customEventHandler = customClickHandler;
            textBoxText.Click += customEventHandler;

            // The default click path that would turn mirroring on no longer runs, so it is enabled
            // here.
            if (!ShowDefaultSelectedItem)
            {
                ShowDefaultSelectedItem = true;
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 스피너의 선택을 특정 ID로 설정
        /// </summary>
        public void SetSelectionById(int id)
        {
            // Does nothing when there is no spinner or no adapter.
            if (Spinner != null && Spinner.Adapter != null)
            {
                // An unknown id selects position 0.
                Spinner.SetSelection(GetPositionById(id));
            }
        }
        /// <summary>
        /// 스피너의 특정 ID에 해당하는 항목의 위치 반환
        /// </summary>
        /// <param name="id">항목의 ID</param>
        /// <returns>항목의 위치</returns>
        private int GetPositionById(int id)
        {
            if (Spinner.Adapter == null)
            {
                return 0;
            }
            // The adapter must be an ArrayAdapter<GenericListView>; any other adapter type throws
            // InvalidCastException.
            var adapter = (ArrayAdapter<GenericListView>)Spinner.Adapter;
            // Linear scan, so with duplicate IDs the first match wins.
            for (var i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == id)
                {
                    return i;
                }
            }
            // A missing id returns 0, the same as a match on the first item.
            return 0;
        }
        #endregion
    }
}
