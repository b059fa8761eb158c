/*
 * Holds one device record as three long values, each kept in a private field and exposed through a
 * property that reads and writes it unchecked.
 */
namespace Project.DB.WhatsApp.AndroidEntity
{
    public class user_device_info
    {
        #region member Of user_device_info
        private long _user_jid_row_id;
        private long _raw_id;
        private long _timestamp;
        #endregion
        public long user_jid_row_id
        {
            get { return _user_jid_row_id; }
            set { _user_jid_row_id = value; }
        }
        public long raw_id
        {
            get { return _raw_id; }
            set { _raw_id = value; }
        }
        public long timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }
    }
}
