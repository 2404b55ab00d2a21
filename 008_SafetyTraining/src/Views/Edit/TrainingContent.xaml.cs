/*
 * A content view whose layout is defined in its paired XAML, which is compiled at build time.
 */
namespace SafetyTraining.Views.Edit {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TrainingContent : Xamarin.Forms.ContentView {
        
        public TrainingContent() {
            // Without this call, the children declared in XAML are never created.
            this.InitializeComponent();
        }
    }
}
