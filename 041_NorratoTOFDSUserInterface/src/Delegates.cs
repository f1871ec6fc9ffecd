using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface
{
    // Delegate types of the events raised by the controls of this library.
    public delegate void CheckEditDeleteEventHandler(object sender, CheckEditDeleteEventArgs e);
    public delegate void SnapShotEventHandler(object sender, SnapShotEventArgs e);
    public delegate void ReportLinkSelectedHandler(object sender, ReportLinkSelectedEventArgs e);
    public delegate void ReportLineSelectHandler(object sender, object lineKey);
    public delegate void AddPointSourceEventHandler(object sender, PointSourceEventArgs e);
    public delegate void RemovePointSourceEventHandler(object sender, PointSourceEventArgs e);
    public delegate void RegionOfInterestFilterChangedEventHandler(object sender, RegionOfInterestFilterChangedEventArgs e);
    public delegate Dictionary<string, bool> GetRegionOfInterestEventHandler(object sender, EventArgs e);
    public delegate void ToolFieldSelectHandler(object sender, string sToolClass);
    public delegate void LockCrossSectionEventHandler(object sender, LockCrossSectionEventArgs e);
    public delegate void UnlockCrossSectionEventHandler(object sender, UnlockCrossSectionEventArgs e);
    public delegate void ChartToolHotspotClickedClickedHandler(object sender, ChartToolHotspotEventArgs e);
    public delegate List<Guid> GetSelectedPeaksDelegate();
    public delegate PeakIdentity FindPeakIdentityDelegate(string sName, int iMass, Guid paramId);
}

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public delegate void ContainerEventHandler(object sender, ContainerEventArgs e);
    public delegate void ContainerSelectedEventHandler(object sender, object container);
    public delegate void ContainedObjectEventHandler(object sender, ContainedObjectEventArgs e);
    public delegate void ShowContextMenuEventHandler(object sender, ShowContextMenuEventArgs e);
    public delegate void PreProcessContextMenuHandler(object sender, ContextMenuStrip menu);
    public delegate void ChartValueSelectedEventHandler(object sender, ChartValueSelectedEventArgs e);
    public delegate void ZoomChangedEventHandler(object sender, ZoomChangedEventArgs e);
    public delegate void ToolCompleteEventHandler(object sender, ToolCompleteEventArgs e);
    public delegate void RetentionTimeChangedEventHandler(object sender, RetentionTimeChangedEventArgs e);
    public delegate void DefaultToolSelectedEventHandler(object sender, DefaultToolSelectedEventArgs e);
    public delegate void OverlapChangedEventHandler(object sender, OverlapChangedEventArgs e);
    public delegate void AdjustCrossSectionEventHandler(object sender, AdjustCrossSectionEventArgs e);
}
