using System;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Data access for the Children table (SqlCeChildrenDAL, SqlChildrenDAL).
    /// </summary>
    public interface IChildrenDAL
    {
        DataSet GetChildren(string searchFieldName, SqlDbType searchFieldType, string searchValue, string preciseSearch);
        DataSet GetChildById(Guid id);
        int GetChildrenCount();
        int AddChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, out Guid id);
        int UpdateChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, string imageName, Guid id);
        int UpdateChild(string number, string firstName, string lastName, string nickName, string address,
            DateTime birthDate, byte sex, byte? birthRank, string father, string mother, string firstFoods,
            string endBreastfeeding, string remark, string imageName, Guid id, bool createIfNoExists);
        int DeleteChild(Guid id);
        int ChildExists(Guid id);
    }
}
