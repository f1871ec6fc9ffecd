// Stands in for the TOFDS host's instrument types (GlobalObject): the properties a data
// object is created with, the status and firmware event arguments, the toolbar image item,
// the prep states, the maintenance reminders (anti-nag) interface and the service login.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>What a data object offers the application.</summary>
    [Flags]
    public enum SpectralDataProperties
    {
        NONE = 0,
        HAS_DATA = 1,
        HAS_METHOD = 2,
        HAS_INSTRUMENT_INTERFACE = 4
    }

    /// <summary>What the instrument does before a sample is acquired.</summary>
    public enum PrepRunStatus { psNone = 0, psHeatAndReady, psReady, psRunning, psDone }

    /// <summary>The status an instrument reports to the application.</summary>
    [Serializable]
    public class InstrumentStatusChangedEventArgs : EventArgs
    {
        public string Instrument;
        public DPAStatus Status;
        public bool Overlapped;
        public bool Simulation;
        public string Message = string.Empty;
        public float Elapsed;

        public InstrumentStatusChangedEventArgs(string instrument, DPAStatus status)
        {
            Instrument = instrument;
            Status = status;
        }
    }

    /// <summary>An instrument's picture on the application's toolbar.</summary>
    public class InstrumentControlItem
    {
        public string InstrumentType;
        public Color BackgroundColour;
        public Image Image;
        public bool MakeTransparent;
    }

    /// <summary>A reminder the user may switch off ("don't show again").</summary>
    public class AntiNagItem
    {
        public Enum Key;
        public string Name;
        public string Description;
        public MessageBoxButtons Buttons;

        public AntiNagItem(Enum key, string name, string description, MessageBoxButtons buttons)
        {
            Key = key;
            Name = name;
            Description = description;
            Buttons = buttons;
        }
    }

    /// <summary>A plug-in's reminders, listed in the application's options.</summary>
    public interface IAntiNag
    {
        List<AntiNagItem> Items { get; }
    }
}

namespace Norrato.TOFDS
{
    /// <summary>A firmware flashing progress or result reported by the engine.</summary>
    [Serializable]
    public class FirmwareEventArgs : EventArgs
    {
        public string Command;
        public string Data;

        public FirmwareEventArgs(string command, string data)
        {
            Command = command;
            Data = data;
        }
    }

    public delegate void FirmwareEventHandler(object sender, FirmwareEventArgs e);
}

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>The service login asked for before engineering diagnostics.</summary>
    public class DiagnosticsUserEntry : Form
    {
        private readonly TextBox m_user = new TextBox();
        private readonly TextBox m_password = new TextBox();

        public DiagnosticsUserEntry()
        {
            Text = "Service login";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(260, 110);
            Label lu = new Label { Text = "User", Location = new Point(10, 12), AutoSize = true };
            Label lp = new Label { Text = "Password", Location = new Point(10, 42), AutoSize = true };
            m_user.Location = new Point(90, 10);
            m_user.Width = 160;
            m_password.Location = new Point(90, 40);
            m_password.Width = 160;
            m_password.UseSystemPasswordChar = true;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(94, 75) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 75) };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { lu, m_user, lp, m_password, ok, cancel });
        }

        public string User { get { return m_user.Text; } set { m_user.Text = value; } }
        public string Password { get { return m_password.Text; } set { m_password.Text = value; } }
    }
}
