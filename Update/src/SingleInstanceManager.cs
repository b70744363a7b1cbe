using Microsoft.VisualBasic.ApplicationServices;

namespace Update
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            if (e.CommandLine.Count == 0)
                return false;
            app = new App();
            app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            if (eventArgs.CommandLine.Count >= 0)
            {
                app.RunCommand(eventArgs.CommandLine);
                app.Activate();
            }
        }
    }
}
