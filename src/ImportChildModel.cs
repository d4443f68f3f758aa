/*
 * Imports children from an XML file on a thread-pool thread and writes each record through the
 * injected DAL objects. StartImport copies SourceFilePath into a StateObject, marks the import as
 * running and queues StartImportCallback. The callback loads the file and, for each child element,
 * writes the child and then, only if that write reports success, its visit cards, milestones and
 * immunities. Any exception stops the whole import and becomes an error status carrying the
 * exception message. The outcome goes back into the model's properties through Dispatcher at
 * ApplicationIdle priority, ending with State set to Valid.
 */
using System;
using System.Windows.Threading;
using System.Threading;
using System.Windows;
using System.Xml;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ImportChildModel : DataModel
    {
        private IChildrenDAL _childrenDAL;
        private IVisitCardsDAL _visitCardsDAL;
        private IMilestonesDAL _milestonesDAL;
        private IImmunityDAL _immunityDAL;
        /// <summary>
        /// _sourceFilePath is read only when StartImport runs, so changing it during an import does
        /// not affect the import already queued.
        /// </summary>
        private string _sourceFilePath;
        private DateTime _currentDate;
        /// <summary>
        /// _importStatus holds a ModelImportStatus value stored as an int.
        /// </summary>
        private int _importStatus;
        private string _errorCode;
        private string _errorDescription;      

        public ImportChildModel(IChildrenDAL childrenDAL, IVisitCardsDAL visitCardsDAL, IMilestonesDAL milestonesDAL, IImmunityDAL immunityDAL)
        {
            _childrenDAL = childrenDAL;
            _visitCardsDAL = visitCardsDAL;
            _milestonesDAL = milestonesDAL;
            _immunityDAL = immunityDAL;
        }       
        #region 属性

        public string SourceFilePath
        {
            get { return _sourceFilePath; }
            set
            {
                SetPropertyValue("SourceFilePath", ref _sourceFilePath, value);
            }
        }

        public DateTime CurrentDate
        {
            get { return _currentDate; }
            set
            {
                SetPropertyValue("CurrentDate", ref _currentDate, value);               
            }
        }

        /// <summary>
        /// ImportStatus, ErrorCode and ErrorDescription report the last import; the worker sets
        /// them only through the dispatcher delegate, never directly from the pool thread.
        /// </summary>
        public int ImportStatus
        {
            get { return _importStatus; }
            set
            {
                SetPropertyValue("ImportStatus", ref _importStatus, value);
            }
        }

        public string ErrorCode
        {
            get { return _errorCode; }
            set
            {
                SetPropertyValue("ErrorCode", ref _errorCode, value);
            }
        }

        public string ErrorDescription
        {
            get { return _errorDescription; }
            set
            {
                SetPropertyValue("ErrorDescription", ref _errorDescription, value);
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// CurrentDate is set to the local time when this is called; this class does not otherwise
        /// read it.
        /// </summary>
        public void LoadInitData()
        {
            CurrentDate = DateTime.Now;
        }

        public void StartImport()
        {
            // The path is copied into a StateObject so the worker reads the value as it was when
            // the import started.
            StateObject so = new StateObject();
            so.sourceFilePath = SourceFilePath;
            // Status and progress text are set on the calling thread before the work is queued.
            ImportStatus = (int)ModelImportStatus.Importing;
            ErrorDescription = "正在导入儿童数据，请稍候...";
            //开始一个线程，返回数据
            bool result = ThreadPool.QueueUserWorkItem(new WaitCallback(StartImportCallback), so);
            // State becomes Fetching only if the pool accepted the work item.
            if (result)
            {
                State = ModelState.Fetching;
            }
        }

        /// <summary>
        /// Runs on a pool thread and keeps its outcome in locals, which the dispatcher delegate at
        /// the end copies into the model's properties.
        /// </summary>
        public void StartImportCallback(object state)
        {
            int importStatus;
            StateObject so = state as StateObject;
            string errorCode = "";
            string errorDescription = "";
            int result = 0;
            XmlDocument doc;
            Guid childId = Guid.Empty;
            try
            {
                doc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities that the file
                // references.
                doc.XmlResolver = null;
                doc.Load(so.sourceFilePath);
                
                // Only direct children of the root element named child are read, as in root/child;
                // nodes with other names or at deeper levels are ignored.
                XmlNodeList children = doc.DocumentElement.SelectNodes("child");
                foreach (XmlNode node in children)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        XmlElement element = node as XmlElement;
                        // ImportChild either returns the DAL result with childId set or throws,
                        // and an exception here ends the whole loop.
                        result = ImportChild(element, out childId);
                        // Sub-records are written only when the child write returned a positive
                        // value and a non-empty id, so a child the DAL reports as not written has
                        // its visit cards, milestones and immunities skipped.
                        if (result > 0 && childId != Guid.Empty)
                        {
                            XmlNode visitcardsNode = element.SelectSingleNode("visitcards");
                            if (visitcardsNode != null)
                            {
                                XmlNodeList visitcards = visitcardsNode.SelectNodes("visitcard");
                                foreach (XmlNode visitcard in visitcards)
                                {
                                    if (visitcard.NodeType == XmlNodeType.Element)
                                    {
                                        result = ImportVisitcard(visitcard as XmlElement, childId);

                                    }
                                }
                            }

                            // Milestones are a single element per child, not a list.
                            XmlNode milestonesNode = element.SelectSingleNode("milestones");
                            if (milestonesNode != null &&
                                milestonesNode.NodeType == XmlNodeType.Element)
                            {
                                result = ImportMilestones(milestonesNode as XmlElement, childId);
                            }

                            XmlNode immunitiesNode = element.SelectSingleNode("immunities");
                            if (immunitiesNode != null)
                            {
                                XmlNodeList immunities = immunitiesNode.SelectNodes("immunity");
                                foreach(XmlNode immunity in immunities)                                
                                {
                                    if (immunity.NodeType == XmlNodeType.Element)
                                    {
                                        result = ImportImmunity(immunity as XmlElement, childId);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reaching this point means no exception occurred; Finished does not depend on the
                // values returned for visit cards, milestones or immunities.
                importStatus = (int)ModelImportStatus.Finished;
            }
            catch (Exception ex)
            {
                // Any failure, including one malformed attribute in one record, marks the whole
                // import as Error with code -111 and the exception message; rows written by
                // earlier DAL calls are not rolled back by this method.
                importStatus = (int)ModelImportStatus.Error;
                errorCode = "-111";
                errorDescription = ex.Message;
                doc = null;
            }

            // Update this model.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                                (ThreadStart)delegate
                                {
                                    // This delegate runs on the dispatcher's thread at
                                    // ApplicationIdle priority, and State is set last, after the
                                    // error and status fields.
                                    ErrorCode = errorCode;
                                    ErrorDescription = errorDescription;
                                    ImportStatus = importStatus;
                                    State = ModelState.Valid;
                                });
        }

        /// <summary>
        /// Maps the child element's attributes to UpdateChild arguments. GetAttribute returns an
        /// empty string for a missing attribute, and most strings turn that into null, but nickname
        /// is passed as given. A missing or malformed id, birthdate or sex throws, as does a
        /// non-empty birthrank that is not a byte, for example 300.
        /// </summary>
        private int ImportChild(XmlElement element, out Guid childId)
        {
            int result = 0;
            try
            {
                Guid id = new Guid(element.GetAttribute("id"));
                string number = element.GetAttribute("number") == "" ? null : element.GetAttribute("number");
                string firstName = element.GetAttribute("firstname") == "" ? null : element.GetAttribute("firstname");
                string lastName = element.GetAttribute("lastname") == "" ? null : element.GetAttribute("lastname");
                string nickName = element.GetAttribute("nickname");

                // DateTime.Parse and the numeric Parse calls use the current culture, so the
                // file's date and number formats must match the machine's culture settings.
                DateTime birthDate = DateTime.Parse(element.GetAttribute("birthdate"));
                byte sex = byte.Parse(element.GetAttribute("sex"));
                byte? birthRank = element.GetAttribute("birthrank") == "" ? null : (byte?)byte.Parse(element.GetAttribute("birthrank"));
                string father = element.GetAttribute("father") == "" ? null : element.GetAttribute("father");
                string mother = element.GetAttribute("mother") == "" ? null : element.GetAttribute("mother");
                string firstFoods = element.GetAttribute("firstfoods") == "" ? null : element.GetAttribute("firstfoods");
                string endBreastFeeding = element.GetAttribute("endbreastfeeding") == "" ? null : element.GetAttribute("endbreastfeeding");
                string remark = element.GetAttribute("remark") == "" ? null : element.GetAttribute("remark");
                string imageName = element.GetAttribute("imagename") == "" ? null : element.GetAttribute("imagename");
                
                // The fifth argument is always null and the last one is always true; the id comes
                // from the file rather than being generated here.
                result = _childrenDAL.UpdateChild(number, firstName, lastName, nickName, null, birthDate, sex, birthRank, father, mother, firstFoods, endBreastFeeding, remark, imageName, id, true);
                childId = id;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return result;          
        }

        /// <summary>
        /// Empty measurement attributes become null, so a card with only weight and height passes
        /// null for HC, AC, TSF and SSF. isstanding and isoedema are required and must parse as
        /// bytes from 0 to 255.
        /// </summary>
        private int ImportVisitcard(XmlElement element, Guid childId)
        {
            int result = 0;
            try
            {
                Guid id=new Guid(element.GetAttribute("id"));
                DateTime measureDate = DateTime.Parse(element.GetAttribute("measuredate"));
                double? weight = element.GetAttribute("weight") == "" ? null : (double?)double.Parse(element.GetAttribute("weight")); 
                double? height =element.GetAttribute("height") == "" ? null : (double?)double.Parse(element.GetAttribute("height"));
                double? HC =element.GetAttribute("hc") == "" ? null : (double?)double.Parse(element.GetAttribute("hc"));
                double? AC =element.GetAttribute("ac") == "" ? null : (double?)double.Parse(element.GetAttribute("ac"));
                double? TSF =element.GetAttribute("tsf") == "" ? null : (double?)double.Parse(element.GetAttribute("tsf"));
                double? SSF =element.GetAttribute("ssf") == "" ? null : (double?)double.Parse(element.GetAttribute("ssf")); 
                byte isStanding=byte.Parse(element.GetAttribute("isstanding")); 
                byte isOedema = byte.Parse(element.GetAttribute("isoedema"));
                string remark = element.GetAttribute("remark") == "" ? null : element.GetAttribute("remark");

                // The childId comes from the parent child element, not from an attribute of the
                // visit card.
                result = _visitCardsDAL.UpdateVisitCard(childId, 
                                                        measureDate,
                                                        weight,
                                                        height,
                                                        HC,
                                                        AC,
                                                        TSF,
                                                        SSF,
                                                        isStanding,
                                                        isOedema,
                                                        remark,
                                                        id,
                                                        true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Each of the six milestones has assessed and observed flags, which must be present and
        /// parse as bytes, and an observed date, which may be empty and then becomes null. That
        /// gives eighteen arguments plus childId, and any missing flag throws and aborts the
        /// import.
        /// </summary>
        private int ImportMilestones(XmlElement element, Guid childId)
        {
            int result = 0;
            try
            {
                byte sittingWSAssessed = byte.Parse(element.GetAttribute("sittingwsassessed"));
                byte sittingWSObserved = byte.Parse(element.GetAttribute("sittingwsobserved"));
                DateTime? sittingWSObservedDate = element.GetAttribute("sittingwsobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("sittingwsobserveddate"));
                byte crawlingHKAssessed = byte.Parse(element.GetAttribute("crawlinghkassessed"));
                byte crawlingHKObserved = byte.Parse(element.GetAttribute("crawlinghkobserved"));
                DateTime? crawlingHKObservedDate = element.GetAttribute("crawlinghkobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("crawlinghkobserveddate"));
                byte standingWAAssessed = byte.Parse(element.GetAttribute("standingwaassessed"));
                byte standingWAObserved = byte.Parse(element.GetAttribute("standingwaobserved"));
                DateTime? standingWAObservedDate = element.GetAttribute("standingwaobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("standingwaobserveddate"));
                byte walkingWAAssessed = byte.Parse(element.GetAttribute("walkingwaassessed"));
                byte walkingWAObserved = byte.Parse(element.GetAttribute("walkingwaobserved"));
                DateTime? walkingWAObservedDate = element.GetAttribute("walkingwaobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("walkingwaobserveddate"));
                byte standingAssessed = byte.Parse(element.GetAttribute("standingassessed"));
                byte standingObserved = byte.Parse(element.GetAttribute("standingobserved"));
                DateTime? standingObservedDate = element.GetAttribute("standingobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("standingobserveddate"));
                byte walkingAssessed = byte.Parse(element.GetAttribute("walkingassessed"));
                byte walkingObserved = byte.Parse(element.GetAttribute("walkingobserved"));
                DateTime? walkingObservedDate = element.GetAttribute("walkingobserveddate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("walkingobserveddate"));
             
                result = _milestonesDAL.UpdateMilestones(sittingWSAssessed,
                                                         sittingWSObserved,
                                                         sittingWSObservedDate,
                                                         crawlingHKAssessed,
                                                         crawlingHKObserved,
                                                         crawlingHKObservedDate,
                                                         standingWAAssessed,
                                                         standingWAObserved,
                                                         standingWAObservedDate,
                                                         walkingWAAssessed,
                                                         walkingWAObserved,
                                                         walkingWAObservedDate,
                                                         standingAssessed,
                                                         standingObserved,
                                                         standingObservedDate,
                                                         walkingAssessed,
                                                         walkingObserved,
                                                         walkingObservedDate,
                                                         childId); 
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Writes two records in order: the immunity definition keyed by templateId, then the link
        /// between that template and the child with the done flag, date and remark. The method
        /// returns the relation call's result, which replaces the definition call's result.
        /// </summary>
        private int ImportImmunity(XmlElement element, Guid childId)
        {
            int result = 0;
            Guid id = Guid.Empty;
            try
            {
                Guid templateId = new Guid(element.GetAttribute("id"));
                // name and diseases keep empty strings as they are, while planage, times and
                // prompt turn empty into null.
                string planAge = element.GetAttribute("planage")==""?null:element.GetAttribute("planage");
                // index must parse as an int, or the whole import fails.
                int ageIndex=int.Parse(element.GetAttribute("index"));
                string name = element.GetAttribute("name");
                string times = element.GetAttribute("times") == "" ? null : element.GetAttribute("times");
                string diseases = element.GetAttribute("diseases");
                string prompt = element.GetAttribute("prompt")==""?null: element.GetAttribute("prompt");
                byte planned = byte.Parse(element.GetAttribute("planned"));
                byte _default =byte.Parse(element.GetAttribute("default"));
                byte done = byte.Parse(element.GetAttribute("done"));
                DateTime? doneDate = element.GetAttribute("donedate") == "" ? null : (DateTime?)DateTime.Parse(element.GetAttribute("donedate"));
                string immunityRemark = element.GetAttribute("remark") == "" ? null : element.GetAttribute("remark");
               
                result = _immunityDAL.UpdateImmunity(planAge,
                                                            name,
                                                            times,
                                                            diseases,
                                                            prompt,
                                                            planned,
                                                            _default,
                                                            templateId,
                                                            true);

                result = _immunityDAL.UpdateImmunityRelation(templateId,
                                                             childId,
                                                             done,
                                                             doneDate,
                                                             immunityRemark,
                                                             out id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }       
        #endregion

        /// <summary>
        /// Any DAL result of zero or less counts as absent: 1 gives true, while 0 or -1 gives
        /// false.
        /// </summary>
        public bool ChildExists(Guid childId)
        {
            int result = _childrenDAL.ChildExists(childId);
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Carries the file path from StartImport to the pool callback as the QueueUserWorkItem
        /// state argument.
        /// </summary>
        private class StateObject
        {
            public String sourceFilePath;
        }

    }
}
