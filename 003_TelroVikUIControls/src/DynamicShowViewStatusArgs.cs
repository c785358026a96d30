/*
 * Event arguments holding a DynamicShowViewStatusType and an untyped data object, both set once by
 * the constructor and exposed read-only.
 */
using System;

namespace TelroVik.UI.Controls
{
    public class DynamicShowViewStatusArgs : EventArgs
    {
        private DynamicShowViewStatusType _statusType;
        private Object _data;
        public  DynamicShowViewStatusArgs(DynamicShowViewStatusType type,Object data)
        {
            _statusType = type;
            _data = data;
        }

        public DynamicShowViewStatusType DynamicShowViewStatusType
        {
            get { return _statusType; }
        }

        public object Data
        {
            get { return _data; }
        }
    }
}
