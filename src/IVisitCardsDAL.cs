using System;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data access for the Visitcard table (SqlCeVisitCardsDAL, SqlVisitCardsDAL).
    /// </summary>
    public interface IVisitCardsDAL
    {
        DataSet GetVisitCardsByChildId(Guid id);
        int AddVisitCard(Guid childId, DateTime measureDate, double? weight, double? height, double? hc, double? ac,
            double? tsf, double? ssf, byte isStanding, byte isOedema, string remark, out Guid id);
        int UpdateVisitCard(Guid childId, DateTime measureDate, double? weight, double? height, double? hc, double? ac,
            double? tsf, double? ssf, byte isStanding, byte isOedema, string remark, Guid id);
        int UpdateVisitCard(Guid childId, DateTime measureDate, double? weight, double? height, double? hc, double? ac,
            double? tsf, double? ssf, byte isStanding, byte isOedema, string remark, Guid id, bool createIfNoExists);
        int DeleteVisitCard(Guid id);
    }
}
