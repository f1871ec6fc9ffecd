using System;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class OptionsTests
    {
        [Fact]
        public void SequenceControlOptionsStoreTheirSettings()
        {
            Preferences.UpdateGlobalSetting(SequenceControlOptions.GlobalConfigurableItems.CreateFolders, "1");
            Preferences.UpdateGlobalSetting(SequenceControlOptions.GlobalConfigurableItems.ExportSequence, "0");
            SequenceControlOptions page = new SequenceControlOptions();
            Assert.Equal("Sequence control options", page.Category);
            CheckBox folders = Ui.Find<CheckBox>(page, "cbCreateFolders");
            CheckBox report = Ui.Find<CheckBox>(page, "checkBoxExportSequenceReport");
            Assert.True(folders.Checked);
            Assert.False(page.IsConfigurationChanged);

            report.Checked = true;
            Assert.True(page.IsConfigurationChanged);
            page.ApplyChanges();
            Assert.Equal("1", Preferences.GlobalSetting(SequenceControlOptions.GlobalConfigurableItems.ExportSequence));
            Assert.False(page.IsConfigurationChanged);
        }

        [Fact]
        public void SequenceOptionsSaveTheAdditionalCommentColumns()
        {
            UserManager.SetUserConfigValue(SequenceOptions.GlobalConfigurableItems.AdditionalComments, "<comment><title>Batch<type>Number");
            SequenceOptions page = new SequenceOptions();
            Assert.Equal("Sequence options", page.Category);
            page.ApplyChanges();
            Assert.Equal("<comment><title>Batch<type>Number", UserManager.GetUserConfigValue(SequenceOptions.GlobalConfigurableItems.AdditionalComments));
            var columns = SequenceOptions.BuildAdditionCommentColumns("<comment><title>Batch<type>Number<comment><title>Note<type>String");
            Assert.Equal(2, columns.Count);
            Assert.Equal(SequenceOptions.AdditionalCommentTypes.Number, columns[0].Type);
        }
    }
}
