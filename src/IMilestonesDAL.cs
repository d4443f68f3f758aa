using System;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data access for the GrossMotorMilestones table (SqlCeMilestonesDAL, SqlMilestonesDAL).
    /// </summary>
    public interface IMilestonesDAL
    {
        DataSet GetMilestonesByChildId(Guid id);
        int UpdateMilestones(byte sittingwsAssessed, byte sittingwsObserved, DateTime? sittingwsObservedDate,
            byte crawlinghkAssessed, byte crawlinghkObserved, DateTime? crawlinghkObservedDate,
            byte standingwaAssessed, byte standingwaObserved, DateTime? standingwaObservedDate,
            byte walkingwaAssessed, byte walkingwaObserved, DateTime? walkingwaObservedDate,
            byte standingAssessed, byte standingObserved, DateTime? standingObservedDate,
            byte walkingAssessed, byte walkingObserved, DateTime? walkingObservedDate, Guid childId);
    }
}
