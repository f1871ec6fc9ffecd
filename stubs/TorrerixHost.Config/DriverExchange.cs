// Stand-in for the Torrerix server configuration program's link to the real driver: with
// "--driver <driver assembly>" the program creates the driver that has the dialog's DriverID, gives
// it the configuration, initialises it with the DDK stand-in and routes the dialog's send/receive
// requests to the driver's IDriverSendReceive.OnSendReceive.
using System;
using System.Collections.Generic;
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
            try
            {
                m_Ddk.InitDriver(configuration);
            }
            catch (Exception ex)
            {
                // As in the program, a driver that does not start with the stored configuration
                // still answers its dialog, where the user mends the configuration.
                Console.WriteLine("The driver did not start with this configuration: " + ex.Message);
            }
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
        /// out and closed, the first dialog with an OK (accept) button is accepted once shown,
        /// and if it stays open (its checks refused OK) Cancel is pressed.
        /// </summary>
        public static void AcceptDialogs()
        {
            bool accepted = false;
            var timer = new Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                bool boxShown = forms.Any(f => f.GetType().Name.Contains("MessageBox"));
                foreach (Form form in forms)
                {
                    // Mono's message box has an accept button too; it draws its text itself and keeps it in a field.
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        Console.WriteLine("Message: " + (text == null ? form.Text : text.GetValue(form)));
                        form.Close();
                    }
                    else if (!accepted && form.AcceptButton is IButtonControl button)
                    {
                        accepted = true;
                        Console.WriteLine("OK pressed in \"" + form.Text + "\"");
                        // Posted: a message box that OK opens runs its own loop, in which this timer must tick again.
                        form.BeginInvoke((Action)button.PerformClick);
                    }
                    else if (accepted && !boxShown && form.CancelButton is IButtonControl cancel)
                    {
                        Console.WriteLine("OK refused: Cancel pressed in \"" + form.Text + "\"");
                        cancel.PerformClick();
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
