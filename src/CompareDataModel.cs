/*
 * Adds a bindable Guid ID to DataModel, set through SetPropertyValue so changes validate and
 * notify.
 */
using System;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    //用于比较是否修改过的基类
    public class CompareDataModel :DataModel
    {
        private Guid _id;

        [Bindable(true)]
        public Guid ID
        {
            get { return _id; }
            set { SetPropertyValue("ID", ref _id, value); }
        }
    }
}
