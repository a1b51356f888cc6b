/*
 * Holds an integer identifier and a name in read-write properties; unset, they read as zero and
 * null.
 */
namespace Com.MideRo.Model
{
    public class M_MideRo_Role
    {
        private int _RId;
        public int RId
        {
            set { _RId = value; }
            get { return _RId; }
        }


        private string _RName;
        public string RName
        {
            set { _RName = value; }
            get { return _RName; }
        }
    }
}
