/*
 * Carries an integer identifier and a name; setters store any value as given, including zero or
 * null.
 */
namespace Com.MideRo.Model
{
    public class M_MideRo_User
    {
        private int _UID;
        public int UID
        {
            set { _UID = value; }
            get { return _UID; }
        }

        private string _UName;
        public string UName
        {
            set { _UName = value; }
            get { return _UName; }
        }
    }
}
