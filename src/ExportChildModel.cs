/*
 * Exports one child's record, with the child's visit cards, gross motor milestones and planned
 * immunities, to an XML file on a thread-pool thread, and reports the outcome through bindable
 * properties. LoadInitData sets the child and the caller sets DestinationFilePath. StartExport
 * then copies both into a StateObject before queuing StartExportCallback, so the worker never
 * reads the model's properties. The callback builds the document from the four DAL objects, writes
 * it, and hands ErrorCode, ErrorDescription, ExportStatus and State back through the model's
 * Dispatcher, with ExportStatus going from 1 while running to 2 or 3 at the end.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using System.Threading;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ExportChildModel : DataModel
    {
        /// <summary>
        /// The four DAL objects come from the caller and are used only inside StartExportCallback,
        /// on the worker thread.
        /// </summary>
        private IChildrenDAL _childrenDAL;
        private IVisitCardsDAL _visitCardsDAL;
        private IMilestonesDAL _milestonesDAL;
        private IImmunityDAL _immunityDAL;

        public ExportChildModel(IChildrenDAL childrenDAL, IVisitCardsDAL visitCardsDAL,
            IMilestonesDAL milestonesDAL, IImmunityDAL immunityDAL)
        {
            this._childrenDAL = childrenDAL;
            this._visitCardsDAL = visitCardsDAL;
            this._milestonesDAL = milestonesDAL;
            this._immunityDAL = immunityDAL;
        }

        private Guid _childId;
        public Guid ChildId
        {
            get { return _childId; }
            set { SetPropertyValue("ChildId", ref _childId, value); }
        }

        /// <summary>
        /// The path is used as given by XmlWriter.Create and by File.Exists and File.Delete; no
        /// extension or folder check is made here.
        /// </summary>
        private string _destinationFilePath;
        public string DestinationFilePath
        {
            get { return _destinationFilePath; }
            set { SetPropertyValue("DestinationFilePath", ref _destinationFilePath, value); }
        }

        private DateTime _currentDate;
        public DateTime CurrentDate
        {
            get { return _currentDate; }
            set { SetPropertyValue("CurrentDate", ref _currentDate, value); }
        }

        /// <summary>
        /// 导出状态。
        /// 0：初始化状态；1：开始导出；2：导出成功结束；3：导出失败结束
        /// </summary>
        private int _exportStatus;
        public int ExportStatus
        {
            get { return _exportStatus; }
            set { SetPropertyValue("ExportStatus", ref _exportStatus, value); }
        }

        private string _errorCode;
        public string ErrorCode
        {
            get { return _errorCode; }
            set { SetPropertyValue("ErrorCode", ref _errorCode, value); }
        }

        private string _errorDescription;
        public string ErrorDescription
        {
            get { return _errorDescription; }
            set { SetPropertyValue("ErrorDescription", ref _errorDescription, value); }
        }

        /// <summary>
        /// Sets the child to export and stamps CurrentDate with the local time; DestinationFilePath
        /// must be set separately before StartExport.
        /// </summary>
        public void LoadInitData(Guid childId)
        {
            this.ChildId = childId;
            this.CurrentDate = DateTime.Now;
        }

        public void StartExport()
        {
            // The id and path are copied now, so changing ChildId or DestinationFilePath after
            // this call does not affect a running export.
            StateObject state = new StateObject();
            state.childId = this.ChildId;
            state.destinationFilePath = this.DestinationFilePath;
            this.ExportStatus = 1;
            this.ErrorDescription = "正在导出儿童数据，请稍候...";
            // State becomes Fetching only if the work item was queued; if queuing fails,
            // ExportStatus stays 1 with the progress text and no callback ever runs.
            if(ThreadPool.QueueUserWorkItem(new WaitCallback(StartExportCallback), state))
                this.State = ModelState.Fetching;
        }

        public void StartExportCallback(Object state)
        {
            // Runs on a thread-pool thread, so it works only on locals and the StateObject,
            // touching the model's properties only through the Dispatcher at the end. status
            // starts at 0 and ends as 2 or 3, while errorCode and errorDescription stay empty on
            // success.
            StateObject stateObject = state as StateObject;
            int status = 0;
            string errorCode = "";
            string errorDescription = "";
            XmlDocument doc = null;
            // 导出数据到文件
            try
            {
                // 创建 Xml 文档
                doc = new XmlDocument();
                // The declaration is inserted before the root element so that it is the first node
                // written, marked UTF-8 and standalone.
                doc.LoadXml("<growthcurve />");
                XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", null, null);
                dec.Encoding = "UTF-8";
                dec.Standalone = "yes";
                doc.InsertBefore(dec, doc.DocumentElement);

                // 填充数据
                XmlElement eChild = null;
                XmlElement eVisitcard = null;
                XmlElement eVisitcards = null;
                XmlElement eMilestones = null;
                XmlElement eImmunity = null;
                XmlElement eImmunities = null;
                DataRow row;

                DataSet ds;

                // 儿童
                ds = _childrenDAL.GetChildById(stateObject.childId);
                DataTable child = ds.Tables["Children"];
                // Only the first Children row is used. If no row comes back, eChild stays null and
                // the other three queries are skipped, yet the export still ends with status 2 and
                // a file holding just the empty root element.
                if (child != null && child.Rows.Count > 0)
                {
                    eChild = doc.CreateElement("child");
                    row = child.Rows[0];
                    eChild.SetAttribute("id", ((Guid)row["chi_uId"]).ToString());
                    eChild.SetAttribute("number", row["chi_sNumber"] == DBNull.Value ? "" : (string)row["chi_sNumber"]);
                    eChild.SetAttribute("firstname", row["chi_sFirstName"] == DBNull.Value ? "" : (string)row["chi_sFirstName"]);
                    // Last name, nickname, birth date and sex are cast without a DBNull check, so
                    // a null in any of them raises InvalidCastException and the export ends in the
                    // -101 branch; the other nullable columns become empty attributes.
                    eChild.SetAttribute("lastname", (string)row["chi_sLastName"]);
                    eChild.SetAttribute("nickname", (string)row["chi_sNickName"]);
                    // Dates here and doubles below are written with parameterless ToString, so
                    // their text follows the current culture of the worker thread at export time.
                    eChild.SetAttribute("birthdate", ((DateTime)row["chi_dBirthDate"]).ToString());
                    eChild.SetAttribute("sex", ((byte)row["chi_iSex"]).ToString());
                    eChild.SetAttribute("birthrank", row["chi_iBirthRank"] == DBNull.Value ? "" : ((byte)row["chi_iBirthRank"]).ToString());
                    eChild.SetAttribute("father", row["chi_sFather"] == DBNull.Value ? "" : (string)row["chi_sFather"]);
                    eChild.SetAttribute("mother", row["chi_sMother"] == DBNull.Value ? "" : (string)row["chi_sMother"]);
                    eChild.SetAttribute("firstfoods", row["chi_sFirstFoods"] == DBNull.Value ? "" : (string)row["chi_sFirstFoods"]);
                    eChild.SetAttribute("endbreastfeeding", row["chi_sEndBreastfeeding"] == DBNull.Value ? "" : (string)row["chi_sEndBreastfeeding"]);
                    eChild.SetAttribute("remark", row["chi_sRemark"] == DBNull.Value ? "" : (string)row["chi_sRemark"]);
                    eChild.SetAttribute("imagename", row["chi_sImageName"] == DBNull.Value ? "" : (string)row["chi_sImageName"]);
                    doc.DocumentElement.AppendChild(eChild);
                }

                if (eChild != null)
                {
                    // 看图卡片
                    ds = _visitCardsDAL.GetVisitCardsByChildId(stateObject.childId);
                    // The table name Visitcard must match the name the visit cards DAL gives its
                    // result table, or the lookup returns null and no visitcards element is
                    // written.
                    DataTable visitcard = ds.Tables["Visitcard"];
                    if (visitcard != null && visitcard.Rows.Count > 0)
                    {
                        // The container is created only when at least one row exists, so a child
                        // with no visit cards has no visitcards element at all.
                        eVisitcards = doc.CreateElement("visitcards");
                        eChild.AppendChild(eVisitcards);

                        for (int i = 0; i < visitcard.Rows.Count; i++)
                        {
                            row = visitcard.Rows[i];
                            eVisitcard = doc.CreateElement("visitcard");
                            eVisitcard.SetAttribute("id", ((Guid)row["vc_uId"]).ToString());
                            eVisitcard.SetAttribute("measuredate", ((DateTime)row["vc_dMeasureDate"]).ToString());
                            eVisitcard.SetAttribute("weight", row["vc_nWeight"] == DBNull.Value ? "" : ((double)row["vc_nWeight"]).ToString());
                            eVisitcard.SetAttribute("height", row["vc_nHeight"] == DBNull.Value ? "" : ((double)row["vc_nHeight"]).ToString());
                            eVisitcard.SetAttribute("hc", row["vc_nHC"] == DBNull.Value ? "" : ((double)row["vc_nHC"]).ToString());
                            eVisitcard.SetAttribute("ac", row["vc_nAC"] == DBNull.Value ? "" : ((double)row["vc_nAC"]).ToString());
                            eVisitcard.SetAttribute("tsf", row["vc_nTSF"] == DBNull.Value ? "" : ((double)row["vc_nTSF"]).ToString());
                            eVisitcard.SetAttribute("ssf", row["vc_nSSF"] == DBNull.Value ? "" : ((double)row["vc_nSSF"]).ToString());
                            eVisitcard.SetAttribute("isstanding", ((byte)row["vc_iStanding"]).ToString());
                            eVisitcard.SetAttribute("isoedema", ((byte)row["vc_iOedema"]).ToString());
                            eVisitcard.SetAttribute("remark", row["vc_sRemark"] == DBNull.Value ? "" : (string)row["vc_sRemark"]);
                            eVisitcards.AppendChild(eVisitcard);
                        }
                    }

                    // 粗大动作评估发育
                    ds = _milestonesDAL.GetMilestonesByChildId(stateObject.childId);
                    DataTable milestones = ds.Tables["GrossMotorMilestones"];
                    if (milestones != null && milestones.Rows.Count > 0)
                    {
                        // Only the first milestones row is exported, as a single milestones
                        // element carrying its values as attributes.
                        row = milestones.Rows[0];
                        eMilestones = doc.CreateElement("milestones");
                        eMilestones.SetAttribute("id", ((Guid)row["mm_uId"]).ToString());
                        eMilestones.SetAttribute("sittingwsassessed", ((byte)row["mm_iSitwsAssessed"]).ToString());
                        eMilestones.SetAttribute("sittingwsobserved", ((byte)row["mm_iSitwsObserved"]).ToString());
                        eMilestones.SetAttribute("sittingwsobserveddate", row["mm_dSitwsObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dSitwsObserved"]).ToString());
                        eMilestones.SetAttribute("crawlinghkassessed", ((byte)row["mm_iCrawlhkAssessed"]).ToString());
                        eMilestones.SetAttribute("crawlinghkobserved", ((byte)row["mm_iCrawlhkObserved"]).ToString());
                        eMilestones.SetAttribute("crawlinghkobserveddate", row["mm_dCrawlhkObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dCrawlhkObserved"]).ToString());
                        eMilestones.SetAttribute("standingwaassessed", ((byte)row["mm_iStandwaAssessed"]).ToString());
                        eMilestones.SetAttribute("standingwaobserved", ((byte)row["mm_iStandwaObserved"]).ToString());
                        eMilestones.SetAttribute("standingwaobserveddate", row["mm_dStandwaObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dStandwaObserved"]).ToString());
                        eMilestones.SetAttribute("walkingwaassessed", ((byte)row["mm_iWalkwaAssessed"]).ToString());
                        eMilestones.SetAttribute("walkingwaobserved", ((byte)row["mm_iWalkwaObserved"]).ToString());
                        eMilestones.SetAttribute("walkingwaobserveddate", row["mm_dWalkwaObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dWalkwaObserved"]).ToString());
                        eMilestones.SetAttribute("standingassessed", ((byte)row["mm_iStandAssessed"]).ToString());
                        eMilestones.SetAttribute("standingobserved", ((byte)row["mm_iStandObserved"]).ToString());
                        eMilestones.SetAttribute("standingobserveddate", row["mm_dStandObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dStandObserved"]).ToString());
                        eMilestones.SetAttribute("walkingassessed", ((byte)row["mm_iWalkAssessed"]).ToString());
                        eMilestones.SetAttribute("walkingobserved", ((byte)row["mm_iWalkObserved"]).ToString());
                        eMilestones.SetAttribute("walkingobserveddate", row["mm_dWalkObserved"] == DBNull.Value ? "" : ((DateTime)row["mm_dWalkObserved"]).ToString());
                        eChild.AppendChild(eMilestones);
                    }

                    // 免疫计划
                    ds = _immunityDAL.GetPlannedImmunityByChildID(stateObject.childId);
                    DataTable immunity = ds.Tables["Immunity"];
                    if (immunity != null && immunity.Rows.Count > 0)
                    {
                        eImmunities = doc.CreateElement("immunities");
                        eChild.AppendChild(eImmunities);

                        // Each immunity row becomes one immunity element, in the order the DAL
                        // returns the rows.
                        for (int i = 0; i < immunity.Rows.Count; i++)
                        {
                            row = immunity.Rows[i];
                            eImmunity = doc.CreateElement("immunity");
                            eImmunity.SetAttribute("id", ((Guid)row["PI_uId"]).ToString());
                            eImmunity.SetAttribute("planage", (row["PI_sPlanAge"] != DBNull.Value ? (string)row["PI_sPlanAge"] : ""));
                            eImmunity.SetAttribute("index", ((int)row["PI_iIndex"]).ToString());
                            eImmunity.SetAttribute("name", (string)row["PI_sName"]);
                            eImmunity.SetAttribute("times", (row["PI_sTimes"] != DBNull.Value ? (string)row["PI_sTimes"] : ""));
                            eImmunity.SetAttribute("diseases", (string)row["PI_sDiseases"]);
                            eImmunity.SetAttribute("prompt", (row["PI_sPrompt"] != DBNull.Value ? (string)row["PI_sPrompt"] : ""));
                            eImmunity.SetAttribute("planned", ((byte)row["PI_iPlanned"]).ToString());
                            eImmunity.SetAttribute("default", ((byte)row["PI_iDefault"]).ToString());
                            // done falls back to "2" when RPC_iDone is null, unlike the other
                            // nullable columns here, which fall back to an empty string.
                            eImmunity.SetAttribute("done", (row["RPC_iDone"] != DBNull.Value ? ((byte)row["RPC_iDone"]).ToString() : "2"));
                            eImmunity.SetAttribute("donedate", (row["RPC_dDoneDate"] != DBNull.Value ? ((DateTime)row["RPC_dDoneDate"]).ToString() : ""));
                            eImmunity.SetAttribute("remark", (row["RPC_sRemark"] != DBNull.Value ? (string)row["RPC_sRemark"] : ""));
                            eImmunities.AppendChild(eImmunity);
                        }
                    }
                }

                // 成功导出数据
                status = 2;
            }
            catch (Exception ex)
            {
                // Any failure while querying or building the document lands here with code -101
                // and the exception message, and the document is dropped so nothing is written.
                status = 3;
                errorCode = "-101";
                errorDescription = ex.Message;
                doc = null;
            }

            // The file is written only after the whole document was built, so a query failure
            // never creates or touches the destination file.
            if (status == 2)
            {
                XmlWriter writer = null;
                try
                {
                    // 创建写入器
                    writer = XmlWriter.Create(stateObject.destinationFilePath);
                    // 将 Xml 写入文件
                    doc.Save(writer);
                }
                catch (Exception ex)
                {
                    status = 3;
                    errorCode = "-102";
                    errorDescription = ex.Message;
                    doc = null;
                }
                finally
                {
                    // The writer is closed before the delete so the file is no longer held open; a
                    // partial file from a -102 failure is then removed, and errors from the delete
                    // are ignored.
                    if (writer != null)
                        writer.Close();

                    // 如果导出发生异常，则删除不完整的导出文件
                    if (status == 3)
                    {
                        try
                        {
                            if (System.IO.File.Exists(stateObject.destinationFilePath))
                                System.IO.File.Delete(stateObject.destinationFilePath);
                        }
                        catch { }
                    }
                }
            }

            // 导出成功改变状态，刷新界面
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (ThreadStart)(() =>
            {
                // These assignments run later on the Dispatcher's thread at ApplicationIdle
                // priority. State returns to Valid whatever the outcome, so callers must read
                // ExportStatus to tell success (2) from failure (3). On success ErrorDescription
                // becomes an empty string, replacing the progress text.
                this.ErrorCode = errorCode;
                this.ErrorDescription = errorDescription;
                this.ExportStatus = status;
                this.State = ModelState.Valid;
            }));
        }

        /// <summary>
        /// 用于传递到另外一个线程去导出数据的状态值。
        /// </summary>
        private class StateObject
        {
            /// <summary>
            /// Filled in StartExport and read by StartExportCallback; holding the values here keeps
            /// the worker off the model's properties.
            /// </summary>
            public Guid childId;
            public string destinationFilePath;
        }
    }
}
