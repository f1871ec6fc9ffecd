/*
 * Holds a column title together with its SequenceOptions.AdditionalCommentTypes value as two plain
 * settable properties.
 */
using System;
using System.Windows.Forms;


using System.Diagnostics.CodeAnalysis;
namespace Norrato.TOFDS.UserInterface.UserControls
{
    public class AdditionalCommentColumn
    {
        public string Title { get; set; }
        public SequenceOptions.AdditionalCommentTypes Type { get; set; }
    }
}
