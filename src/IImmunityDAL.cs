using System;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data access for the vaccination schedule (PlannedImmunity) and each child's record of it
    /// (Relation_PI_CHI): SqlCeImmunityDAL, SqlImmunityDAL.
    /// </summary>
    public interface IImmunityDAL
    {
        DataSet GetPlannedImmunityByChildID(Guid childId);
        DataSet GetPlannedImmunityByChildID(Guid childId, int planned);
        int AddImmunity(string planAge, string name, string times, string diseases, string prompt, int planned, int isDefault, out Guid id, out int index);
        int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, Guid id);
        int UpdateImmunity(string planAge, string name, string times, string diseases, string prompt, byte planned, byte isDefault, Guid id, bool createIfNoExists);
        int DeleteImmunity(Guid id);
        int UpdateImmunityRelation(Guid piId, Guid chiId, byte done, DateTime? doneDate, string remark, out Guid id);
        int ChangeImmunityIndex(Guid first, int firstIndex, Guid second, int secondIndex);
    }
}
