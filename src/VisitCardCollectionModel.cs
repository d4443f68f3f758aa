/*
 * A bindable collection of visit cards kept in step with the store behind IVisitCardsDAL. Add,
 * update and delete each call the DAL first. Add and delete change the collection only when the
 * call reports a positive count. LoadVisitCards clears the list and queues a fetch on a
 * thread-pool thread. The callback then builds the models back on the dispatcher and sets State to
 * Valid or Invalid. _lastLoadState links a queued load to the latest request, so a slower earlier
 * load cannot add its rows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;

namespace Cyriza.WinApp.GrowthCurve
{
  /// <summary>
  /// 就诊卡集合模型
  /// </summary>
  public class VisitCardCollectionModel : DataCollectionModel<VisitCardModel>
  {
    private IVisitCardsDAL _visitCardsDAL;
    /// <summary>
    /// Written on the calling thread and compared on the dispatcher; it holds the most recent load
    /// request.
    /// </summary>
    private StateObject _lastLoadState;
    #region Constructing Methods
    public VisitCardCollectionModel(IVisitCardsDAL visitCardsDAL)
      : base()
    {
      _visitCardsDAL = visitCardsDAL;
    }
    #endregion

    #region Public Methods
    public int AddVisitCard(VisitCardModel visitCard)
    {
      Guid newVisitCardID = Guid.Empty;
      int result = _visitCardsDAL.AddVisitCard(
              visitCard.ChildID,
              visitCard.MeasureDate,
              visitCard.Weight,
              visitCard.Height,
              visitCard.HC,
              visitCard.AC,
              visitCard.TSF,
              visitCard.SSF,
              visitCard.IsStanding,
              visitCard.IsOedema,
              visitCard.Remark,
          out newVisitCardID);
      // ID and Valid state are given to the card, and it joins the list, only when the DAL reports
      // at least one row written.
      if (result > 0)
      {
        visitCard.ID = newVisitCardID;
        visitCard.State = ModelState.Valid;
        this.Add(visitCard);
      }
      return result;
    }

    public int UpdateVisitCard(VisitCardModel visitCard)
    {
      int result = 0;
      // A card with an empty ID has no stored row, so 0 is returned without calling the DAL.
      if (visitCard.ID == Guid.Empty)
      {
        return result;
      }
      result = _visitCardsDAL.UpdateVisitCard(
              visitCard.ChildID,
              visitCard.MeasureDate,
              visitCard.Weight,
              visitCard.Height,
              visitCard.HC,
              visitCard.AC,
              visitCard.TSF,
              visitCard.SSF,
              visitCard.IsStanding,
              visitCard.IsOedema,
              visitCard.Remark,
              visitCard.ID);
      return result;
    }

    public int DeleteVisitCard(VisitCardModel visitCard)
    {
      // The card stays in the list when the delete affects no rows.
      int result = _visitCardsDAL.DeleteVisitCard(visitCard.ID);
      if (result > 0)
      {
        this.Remove(visitCard);
      }
      return result;
    }

    public void LoadVisitCards(Guid childId, ChildModel child)
    {
      // Clearing happens at once on the calling thread, before any rows arrive.
      this.Clear();
      StateObject loadVisitCardState = new StateObject();
      loadVisitCardState.childId = childId;
      loadVisitCardState.child = child;
      // Stored before queueing, so the callback can tell whether a newer load replaced it.
      _lastLoadState = loadVisitCardState;

      bool isSuccess = ThreadPool.QueueUserWorkItem(
        new WaitCallback(LoadVisitCardsCallback), loadVisitCardState);
      // If queueing fails, no load runs and State keeps its old value, though the list is already
      // empty.
      if (isSuccess)
      {
        State = ModelState.Fetching;
      }
    } 
    #endregion

    #region ThreadPool Callback Methods
    /// <summary>
    /// Runs on a pool thread; only the DAL query happens here, and all collection changes are sent
    /// to the dispatcher.
    /// </summary>
    void LoadVisitCardsCallback(Object state)
    {
      StateObject loadVisitCardState = state as StateObject;
      DataSet visitCardInfo = _visitCardsDAL.GetVisitCardsByChildId(loadVisitCardState.childId);
      // A missing "Visitcard" table gives null, which leads to the Invalid branch below.
      DataTable dt = visitCardInfo.Tables["Visitcard"];

      if (dt != null)
      {
        Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Background,
            new ThreadStart(
            delegate
            {
              // Rows of a load that a later LoadVisitCards has replaced are dropped.
              if (loadVisitCardState != _lastLoadState) return;
              for (Int32 i = 0; i < dt.Rows.Count; i++)
              {
                DataRow row = dt.Rows[i];
                VisitCardModel visitcard = new VisitCardModel();

                visitcard.ID = (Guid)row["vc_uId"];
                visitcard.ChildID = (Guid)row["chi_uId"];
                visitcard.MeasureDate = (DateTime)row["vc_dMeasureDate"];
                // A DBNull column becomes a null Double, so an unmeasured weight stays empty
                // instead of 0.
                visitcard.Weight = row["vc_nWeight"] != Convert.DBNull ? 
                   (Nullable<Double>)row["vc_nWeight"] : null;
                visitcard.Height = row["vc_nHeight"] != Convert.DBNull ?
                   (Nullable<Double>)row["vc_nHeight"] : null;
                visitcard.HC = row["vc_nHC"] != Convert.DBNull ? 
                   (Nullable<Double>)row["vc_nHC"] : null;
                visitcard.AC = row["vc_nAC"] != Convert.DBNull ?
                   (Nullable<Double>)row["vc_nAC"] : null;
                visitcard.TSF = row["vc_nTSF"] != Convert.DBNull ?
                   (Nullable<Double>)row["vc_nTSF"] : null;
                visitcard.SSF = row["vc_nSSF"] != Convert.DBNull ?
                   (Nullable<Double>)row["vc_nSSF"] : null;
                // Unlike the measurements, these two Byte columns are cast directly with no DBNull
                // check.
                visitcard.IsStanding = (Byte)row["vc_iStanding"];
                visitcard.IsOedema = (Byte)row["vc_iOedema"];
                visitcard.Remark = row["vc_sRemark"] == Convert.DBNull ? 
                   null : (String)row["vc_sRemark"];
                // Every card from one load shares the same ChildModel reference passed to
                // LoadVisitCards.
                visitcard.Child = loadVisitCardState.child;
                visitcard.State = ModelState.Valid;
                this.Add(visitcard);
              }
              // Set only after every row is added, so State Valid means the list is complete.
              State = ModelState.Valid;
            }
         ));
      }
      else
      {
        Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Background,
            new ThreadStart(
            delegate
            {
              // Unlike the success path, this branch does not compare against _lastLoadState.
              State = ModelState.Invalid;
            }
         ));
      }
    } 
    #endregion

    #region Private Class
    /// <summary>
    /// Carries the load arguments through QueueUserWorkItem's single object parameter, and its
    /// reference identity marks which load is current.
    /// </summary>
    private class StateObject
    {
      public Guid childId;
      public ChildModel child;
    }
    #endregion
  }
}
