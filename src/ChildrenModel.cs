/*
 * Keeps an in-memory collection of children in step with the Children table through the injected
 * DAL. Add, update and delete call the DAL first and change the collection only when the DAL
 * reports affected rows. A load clears the collection, runs the query on a thread-pool thread,
 * then hands the rows to the dispatcher thread, where they become ChildModel objects.
 * _lastLoadState records which queued load may still publish rows. State is Fetching while a load
 * is queued and becomes Valid or Invalid when it completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using System.Data;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ChildrenModel : DataCollectionModel<ChildModel>
    {
        /// <summary>
        /// Every database call in this class goes through this DAL; it is set once, in the
        /// constructor.
        /// </summary>
        private IChildrenDAL _childrenDAL;
        /// <summary>
        /// The StateObject of the newest LoadChildren call. The dispatcher callback compares it by
        /// reference, so an earlier load that finishes late adds nothing to the collection.
        /// </summary>
        private StateObject _lastLoadState;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="childrenDAL">The DAL of childrenDAL</param>
        public ChildrenModel(IChildrenDAL childrenDAL)
            : base()
        {
             _childrenDAL = childrenDAL;
        }

        /// <summary>
        /// Add a new child to database table Children
        /// </summary>
        /// <param name="chi">ChildModel of new child</param>
        /// <returns>number of affected records in database</returns>
        public int AddChild(ChildModel chi)
        {
            // The DAL's AddChild takes no image name, so a chosen photo is stored by an update once
            // the insert has succeeded. The generated id is assigned only when the insert succeeds.
            Guid uId = Guid.Empty;
            // uId is read only after the insert reports affected rows, so a failed insert leaves
            // chi.ID as it was.
            int isExcuted = _childrenDAL.AddChild(
                chi.Number,
                chi.FirstName,
                chi.LastName,
                chi.NickName,
                chi.Address,
                chi.BirthDate,
                chi.Sex,
                chi.BirthRank,
                chi.Father,
                chi.Mother,
                chi.FirstFoods,
                chi.EndBreastfeeding,
                chi.Remark,
                out uId);
            if (isExcuted > 0)
            {
                // The ID must be set before UpdateChild, which returns 0 without touching the
                // database while ID is Guid.Empty.
                chi.ID = uId;
                if (!string.IsNullOrEmpty(chi.ImageName)) UpdateChild(chi);
                chi.State = ModelState.Valid;
                // The child joins the collection only after a successful insert; on 0 the
                // collection is unchanged and the caller gets 0.
                this.Add(chi);
            }

            return isExcuted;
        }

        /// <summary>
        /// Update a child's personal information to database table Children
        /// </summary>
        /// <param name="chi">ChildModel of child</param>
        /// <returns>number of affected records in database</returns>
        public int UpdateChild(ChildModel chi)
        {
            int isExcuted = 0;
            // A child that was never saved has an empty ID and is rejected here with 0, without a
            // database call.
            if (chi.ID == Guid.Empty) return isExcuted;

            isExcuted = _childrenDAL.UpdateChild(
                chi.Number,
                chi.FirstName,
                chi.LastName,
                chi.NickName,
                chi.Address,
                chi.BirthDate,
                chi.Sex,
                chi.BirthRank,
                chi.Father,
                chi.Mother,
                chi.FirstFoods,
                chi.EndBreastfeeding,
                chi.Remark,
                chi.ImageName,
                chi.ID);

            return isExcuted;
        }

        /// <summary>
        /// Delete a child from database table Children
        /// </summary>
        /// <param name="chi">ChildModel of child</param>
        /// <returns>number of affected records in database</returns>
        public int DeleteChild(ChildModel chi)
        {
            int isExcuted = _childrenDAL.DeleteChild(chi.ID);
            // The collection loses the child only when a row was deleted, so a 0 result leaves the
            // list unchanged.
            if (isExcuted > 0)
            {
                this.Remove(chi);
            }
            // The image file is deleted after the database call, whatever that call returned.
            GrowthCurveHelper.DeleteImageFile(chi.ImageName);
            return isExcuted;
        }

        /// <summary>
        /// Get the record count of table Children
        /// </summary>
        /// <returns>number of children</returns>
        public int GetChildrenCount()
        {
            int count = _childrenDAL.GetChildrenCount();
            return count;
        }

        #region Load data asynchronously
        /// <summary>
        /// Load children in asynchronous mode
        /// </summary>
        public void LoadChildren(string searchKey, string searchValue, string preciseSearch)
        {
            // Clearing happens on the calling thread before the query is queued, so the list is
            // empty for the whole Fetching period.
            this.Clear();

            StateObject state = new StateObject();
            state.searchKey = searchKey;
            state.searchValue = searchValue;
            state.preciseSearch = preciseSearch;
            // This is assigned before queueing, so a load that is already running sees it has been
            // replaced by the time its rows reach the dispatcher.
            _lastLoadState = state;
            // State changes to Fetching only if the work item was accepted; otherwise it keeps its
            // previous value.
            if (ThreadPool.QueueUserWorkItem(LoadChildrenCallback, state))
            {
                this.State = ModelState.Fetching;
            }
        }

        private void LoadChildrenCallback(object state)
        {
            StateObject stateO = state as StateObject;
            // The helper maps the search key to a column name and its SQL type, and the query
            // below runs on the worker thread.
            string fieldName = GrowthCurveHelper.GetFieldNameFromSearchKey(stateO.searchKey);
            SqlDbType fieldType = GrowthCurveHelper.GetFieldTypeFromSearchKey(stateO.searchKey);
            DataSet ds = _childrenDAL.GetChildren(fieldName, fieldType, stateO.searchValue, stateO.preciseSearch); 
            // The table is looked up by the name "Children"; if it is missing, dt is null and the
            // model becomes Invalid.
            DataTable dt = ds.Tables["Children"];

            if (dt != null)
            {
                // Rows are converted and added on the dispatcher thread at ApplicationIdle
                // priority, so the collection is only changed on that thread.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (ThreadStart)delegate
                {
                    // Rows of a load that a later LoadChildren has replaced are dropped.
                    if (stateO != _lastLoadState) return;
                    DataRow dr;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dr = dt.Rows[i];
                        ChildModel chi = new ChildModel();
                        chi.ID = (Guid)dr["chi_uId"];
                        // Columns compared with DBNull may be null in the table. LastName, name,
                        // NickName, BirthDate, Sex and the id are cast directly and must hold
                        // values.
                        chi.Number = (dr["chi_sNumber"] == Convert.DBNull) ? null : (string)dr["chi_sNumber"];
                        chi.FirstName = (dr["chi_sFirstName"] == Convert.DBNull) ? null : (string)dr["chi_sFirstName"];
                        chi.LastName = (string)dr["chi_sLastName"];
                        chi.FullName = (string)dr["chi_sName"];
                        chi.NickName = (string)dr["chi_sNickName"];
                        chi.BirthDate = (DateTime)dr["chi_dBirthDate"];
                        chi.Sex = (byte)dr["chi_iSex"];
                        // A non-null value unboxes to byte and widens to byte?; DBNull becomes
                        // null.
                        chi.BirthRank = (dr["chi_iBirthRank"] != Convert.DBNull) ?
                            (byte?)dr["chi_iBirthRank"] : null;
                        chi.Father = (dr["chi_sFather"] == Convert.DBNull) ? null : (string)dr["chi_sFather"];
                        chi.Mother = (dr["chi_sMother"] == Convert.DBNull) ? null : (string)dr["chi_sMother"];
                        chi.ImageName = (dr["chi_sImageName"] == Convert.DBNull) ? null : (string)dr["chi_sImageName"];
                        chi.Address = (dr["chi_sAddress"] == Convert.DBNull) ? null : (string)dr["chi_sAddress"];
                        chi.FirstFoods = (dr["chi_sFirstFoods"] == Convert.DBNull) ? null : (string)dr["chi_sFirstFoods"];
                        chi.EndBreastfeeding = (dr["chi_sEndBreastfeeding"] == Convert.DBNull) ? null : (string)dr["chi_sEndBreastfeeding"];
                        chi.Remark = (dr["chi_sRemark"] == Convert.DBNull) ? null : (string)dr["chi_sRemark"];
                        chi.State = ModelState.Valid;
                        this.Add(chi);
                    }
                    // State becomes Valid only after every row of the current load has been added.
                    State = ModelState.Valid; 
                });
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (ThreadStart)delegate
                {
                    // No rows are added on this path; the model is only marked Invalid.
                    State = ModelState.Invalid; 
                });
            }
        }

        /// <summary>
        /// Carries the search arguments to the worker thread. Its identity, not its contents, is
        /// what the stale-load check compares.
        /// </summary>
        private class StateObject
        {
            public string searchKey;
            public string searchValue;
            public string preciseSearch;
        }
        #endregion
    }
}
