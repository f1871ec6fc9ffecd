/*
 * Provides the sequence page of the configuration options: check boxes bound to global settings
 * through AddConfigOption, a localized category caption and a fixed sort order. The
 * sample-interval option is registered, and given a default, only when the single instrument type
 * name differs from the BonanzaTD type name; the control then grows to show it. DefaultValues
 * supplies false for each registered key. IsConfigurationChanged compares the three
 * always-registered check boxes with the stored settings before deferring to the base class.
 */
using System;
using System.Collections.Generic;

using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class SequenceControlOptions : ConfigurationOptions
    {
        public enum GlobalConfigurableItems
        {
            EnableSampleInterval,
            CreateFolders,
            ExportSequence,
            ExportPDFSequence
        }

        private enum MsgIds
        {
            SequenceOptionsCaption
        }

        private string m_optionsCaption;

        public SequenceControlOptions()
        {
            // The caption is localized before InitializeComponent; Localize then runs on the
            // finished controls and tooltips.
            m_optionsCaption = Localization.LocalizeString(MsgIds.SequenceOptionsCaption);
            InitializeComponent();
            Localization.Localize(this, toolTips);

            chkInterval.Visible = true;
            AddConfigOption(cbCreateFolders, GlobalConfigurableItems.CreateFolders, ConfigurationOptionType.Global);
            AddConfigOption(checkBoxExportSequenceReport, GlobalConfigurableItems.ExportSequence, ConfigurationOptionType.Global);
            AddConfigOption(checkBoxExportSequenceHistory, GlobalConfigurableItems.ExportPDFSequence, ConfigurationOptionType.Global);

            if (Preferences.SingleInstrumentTypeName != "Norrato.TOFDS.Instrument.BonanzaTDInstrument")
            {
                AddConfigOption(chkInterval, GlobalConfigurableItems.EnableSampleInterval, ConfigurationOptionType.Global);

                // The designer height of 60 leaves the fourth check box, at y 60, outside the
                // control; 80 fits its 17-pixel row.
                Height = 80;
            }
        }

        public override string Category
        {
            get
            {
                return m_optionsCaption;
            }
        }

        public override int Order
        {
            get
            {
                return 4000;
            }
        }

        /// <summary>
        /// This method and the constructor test the same instrument name, so a default exists for
        /// exactly the options that are registered. Option types other than Global get an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<Enum, object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, Object> values = new Dictionary<Enum, object>();
            if (ConfigurationOptionType.Global == type)
            {
                if (Preferences.SingleInstrumentTypeName != "Norrato.TOFDS.Instrument.BonanzaTDInstrument")
                    values.Add(GlobalConfigurableItems.EnableSampleInterval, false);
                values.Add(GlobalConfigurableItems.CreateFolders, false);
                values.Add(GlobalConfigurableItems.ExportSequence, false);
                values.Add(GlobalConfigurableItems.ExportPDFSequence, false);
            }
            return values;
        }

        public override bool IsConfigurationChanged
        {
            get
            {
                // A stored setting counts as true only when it is exactly "1"; any other value,
                // including an empty one, reads as false.
                bool exportReport = (Preferences.GlobalSetting(GlobalConfigurableItems.ExportSequence) == "1") ? true : false;
                bool exportHistory = (Preferences.GlobalSetting(GlobalConfigurableItems.ExportPDFSequence) == "1") ? true : false;
                bool createFolders = (Preferences.GlobalSetting(GlobalConfigurableItems.CreateFolders) == "1") ? true : false;

                if (exportHistory != checkBoxExportSequenceHistory.Checked)
                    return true;

                if (exportReport != checkBoxExportSequenceReport.Checked)
                    return true;

                if (createFolders != cbCreateFolders.Checked)
                    return true;
                // The interval check box is not compared here and is left to the base check.
                return base.IsConfigurationChanged;
            }
        }
    }
}
