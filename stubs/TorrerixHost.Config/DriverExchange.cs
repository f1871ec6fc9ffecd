// Stand-in for the Torrerix server configuration program's link to the real driver: with
// "--driver <driver assembly>" the program creates the driver that has the dialog's DriverID, gives
// it the configuration, initialises it with the DDK stand-in and routes the dialog's send/receive
// requests to the driver's IDriverSendReceive.OnSendReceive.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Implementation;

namespace TorrerixHost
{
    public class DriverExchange : ConfigDriverExchange
    {
        private readonly IDriverSendReceive m_Driver;
        private readonly Ddk m_Ddk;

        /// <summary>Creates and initialises the [DriverID] driver of the assembly with the configuration.</summary>
        public DriverExchange(string driverID, bool debugMode, IWin32Window parentWindow, string driverAssembly, string configuration)
            : base(driverID, debugMode, parentWindow)
        {
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(driverAssembly));
            Type driverType = assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(IDriver).IsAssignableFrom(t)
                && typeof(IDriverSendReceive).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(DriverIDAttribute), false).Cast<DriverIDAttribute>().Any(a => a.DriverID == driverID));
            if (driverType == null)
            {
                throw new ArgumentException("No driver " + driverID + " that answers send/receive requests in " + driverAssembly);
            }
            IDriver driver = (IDriver)Activator.CreateInstance(driverType);
            m_Ddk = new Ddk(driver);
            m_Ddk.InitDriver(configuration);
            m_Driver = (IDriverSendReceive)driver;
        }

        /// <summary>The driver's own answer.</summary>
        protected override string Answer(string request)
        {
            string response;
            m_Driver.OnSendReceive(m_Ddk, request, out response);
            return response;
        }

        /// <summary>
        /// Plays the user for a start without a person at the screen: each message box is read
        /// out and closed, and the first dialog with an OK (accept) button is accepted once shown.
        /// </summary>
        public static void AcceptDialogs()
        {
            bool accepted = false;
            var timer = new Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    if (form.AcceptButton == null && form.GetType().Name.Contains("MessageBox"))
                    {
                        string text = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)));
                        Console.WriteLine("Message: " + text);
                        form.Close();
                    }
                    else if (!accepted && form.AcceptButton is IButtonControl button)
                    {
                        accepted = true;
                        Console.WriteLine("OK pressed in \"" + form.Text + "\"");
                        button.PerformClick();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>Ends the driver.</summary>
        public void Exit()
        {
            m_Ddk.ExitDriver();
        }
    }
}
