namespace BrimeRia
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tabs (sales, menu, settings) are the app's only root page.
        /// </summary>
        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new TopTabPage());
        }
    }
}
