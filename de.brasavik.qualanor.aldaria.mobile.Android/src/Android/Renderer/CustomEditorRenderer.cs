/*
 * Customizes the Android editor control: on first attachment it sets the text view to scroll
 * internally with an overlaid scrollbar and a custom touch listener, and on each element change it
 * registers itself as the long-click handler, which turns on text selection.
 */
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using de.brasavik.qualanor.aldaria.mobile.Android.Listener;
using Xamarin.Forms.Platform.Android;
using EditorRenderer = Xamarin.Forms.Platform.Android.EditorRenderer;

namespace de.brasavik.qualanor.aldaria.mobile.Android.Renderer
{
    class CustomEditorRenderer : EditorRenderer, global::Android.Views.View.IOnLongClickListener
    {
        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);

            // Setup runs only when there was no previous element, so scroll settings and the touch
            // listener are applied once.
            if(e.OldElement == null)
            {
                TextView tv = this.Control;
                tv.OverScrollMode = OverScrollMode.Never;
                tv.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
                tv.SetOnTouchListener(new DroidTouchListener());

                // The empty attribute array still yields a styled-attributes object for
                // InitializeScrollbars, and Recycle releases it afterwards.
                using (var styles = Control.Context.Theme.ObtainStyledAttributes(new int[] { }))
                {
                    Control.VerticalScrollBarEnabled = true;
                    Control.MovementMethod = ScrollingMovementMethod.Instance;
                    Control.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
                    InitializeScrollbars(styles);            
                    styles.Recycle();
                }
            }

            if(Control != null)
            {
                Control.SetOnLongClickListener(this);
            }
        }

        public bool OnLongClick(View v)
        {
            this.Control.SetTextIsSelectable(true);
            // Returning false leaves the long click unconsumed, so the control's default
            // long-click handling still runs.
            return false;
        }
    }
}
