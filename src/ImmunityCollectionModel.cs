/*
 * Holds a child's immunization plan entries as ImmunityModel items and writes changes through
 * IImmunityDAL. It adds, edits and deletes plan entries, records per-child completion, and swaps
 * the order of two entries. Write methods return the DAL result. Add and delete change the
 * collection, and the index swap changes the two models, only when that result is positive.
 * LoadImmunity clears the collection and queries on a pool thread, then builds the models on the
 * Dispatcher at idle priority, discarding a result whose state object is no longer the latest.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;


namespace Cyriza.WinApp.GrowthCurve
{
    public class ImmunityCollectionModel : DataCollectionModel<ImmunityModel>
    {
        private IImmunityDAL _immunityDAL;
        /// <summary>
        /// Latest load's state object, compared by reference in the callback.
        /// </summary>
        private StateObject _lastLoadState;

        public ImmunityCollectionModel(IImmunityDAL immunityDAL)
        {
            _immunityDAL = immunityDAL;
        }

        /// <summary>
        /// The DAL returns the new ID and position index through out parameters; these are written
        /// to the model only when the insert succeeds, and only then is the model added.
        /// </summary>
        public int AddImmunity(ImmunityModel immunity)
        {
            Guid id = Guid.Empty;
            int index = 0;
            int result = 0;

            result = _immunityDAL.AddImmunity(
                immunity.PlanAge,
                immunity.Name, 
                immunity.Times,
                immunity.Diseases, 
                immunity.Prompt, 
                immunity.Planned,
                immunity.Default,
                out id,out index);

            if (result > 0)
            {
                immunity.ID = id;
                immunity.Index = index;
                immunity.State = ModelState.Valid;

                Add(immunity);
            }

            return result;
        }

        public int UpdateImmunity(ImmunityModel immunity)
        {
            int result = 0;

            // A Guid.Empty ID returns 0 without calling the DAL. The collection is not touched by
            // an update.
            if (immunity.ID == Guid.Empty)
            {
                return result;
            }

            result = _immunityDAL.UpdateImmunity(
                immunity.PlanAge,
                immunity.Name,
                immunity.Times,
                immunity.Diseases, 
                immunity.Prompt, 
                immunity.Planned,
                immunity.Default,
                immunity.ID);

            return result;
        }

        public int DeleteImmunity(ImmunityModel immunity)
        {
            int result = _immunityDAL.DeleteImmunity(immunity.ID);

            if (result > 0)
            {
                this.Remove(immunity);
            }

            return result;
        }

        /// <summary>
        /// Stores the child-specific fields Done, DoneDate and Remark for this plan entry and
        /// ChildID. The out ID from the DAL is not used.
        /// </summary>
        public int UpdateImmunityRelation(ImmunityModel immunity)
        {
            Guid id = Guid.Empty;
            int result = 0;

            if (immunity.ID == Guid.Empty)
            {
                return result;
            }

            result = _immunityDAL.UpdateImmunityRelation(
                immunity.ID, 
                immunity.ChildID, 
                immunity.Done,
                immunity.DoneDate, 
                immunity.Remark, out id);

            return result;
        }

        /// <summary>
        /// Example: first.Index 3 and second.Index 5 are sent as (first.ID, 3, second.ID, 5). On
        /// success, first becomes 5 and second 3; on failure both keep their values. Collection
        /// order is not changed here.
        /// </summary>
        public int ChangeImmunityIndex(ImmunityModel first, ImmunityModel second)
        {
            int result = 0;
            int index_1 = first.Index;
            int index_2 = second.Index;

            result = _immunityDAL.ChangeImmunityIndex(first.ID, index_1, second.ID, index_2);

            if (result > 0)
            {
                first.Index = index_2;
                second.Index = index_1;
            }

            return result;
        }

        /// <summary>
        /// The planned value is handed to the DAL query unchanged, together with the child ID.
        /// </summary>
        public void LoadImmunity(Guid childId, int planned)
        {
            Clear();
           
            StateObject so = new StateObject();
            so.childId = childId;
            so.planned = planned;
            _lastLoadState = so;

            //请求后台线程加载预防接种
            if (ThreadPool.QueueUserWorkItem(LoadImmunityCallback, so))
            {
                State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a pool thread. Only the "Immunity" table is required; if it is missing, State
        /// becomes Invalid on the Dispatcher.
        /// </summary>
        public void LoadImmunityCallback(object state)
        {
            StateObject so = (StateObject)state;
                       
            DataSet ds = _immunityDAL.GetPlannedImmunityByChildID(so.childId, so.planned);
            DataTable immunityTable = ds.Tables["Immunity"];


            if (immunityTable != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new ThreadStart(delegate()
                {
                    // Rows of a load that a later LoadImmunity has replaced are dropped.
                    if (so != _lastLoadState) return;
                    for (int i = 0; i < immunityTable.Rows.Count; i++)
                    {
                        DataRow row = immunityTable.Rows[i];

                        ImmunityModel immunity = new ImmunityModel();

                        immunity.ID = (Guid)row["PI_uId"];
                        immunity.PlanAge = row["PI_sPlanAge"] != DBNull.Value ? (string)row["PI_sPlanAge"] : null;
                        immunity.Index = (int)row["PI_iIndex"];
                        immunity.Name = (string)row["PI_sName"];
                        immunity.Times = row["PI_sTimes"] != DBNull.Value ? (string)row["PI_sTimes"] : null;
                        immunity.Diseases = (string)row["PI_sDiseases"];
                        immunity.Prompt = row["PI_sPrompt"] == DBNull.Value ? null : (string)row["PI_sPrompt"];
                        immunity.Planned = (byte)row["PI_iPlanned"];
                        immunity.Default = (byte)row["PI_iDefault"];

                        // 关联的
                        immunity.ChildID = so.childId;
                        // The RPC_ columns may be DBNull for an entry; then Done becomes 2 and
                        // DoneDate and Remark become null.
                        immunity.Done = row["RPC_iDone"] != DBNull.Value ? (byte)row["RPC_iDone"] : (byte)2;
                        immunity.DoneDate = row["RPC_dDoneDate"] != DBNull.Value ? (DateTime?)row["RPC_dDoneDate"] : null;
                        immunity.Remark = row["RPC_sRemark"] == DBNull.Value ? null : (string)row["RPC_sRemark"];

                        Add(immunity);
                    }

                    // State turns Valid after all rows are added.
                    State = ModelState.Valid;
                }));
       
            }
            else
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                new ThreadStart(delegate()
                {
                    State = ModelState.Invalid;
                }));
            }
        }

        /// <summary>
        /// Carries the query arguments to the pool thread; its identity marks which load is
        /// current.
        /// </summary>
        private class StateObject
        {
            public Guid childId;
            public int planned;
        }
    }
}
