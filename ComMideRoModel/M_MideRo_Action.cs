/*
 * Holds an integer identifier, a name and a string value as read-write properties over private
 * fields; nothing is checked, so unset strings stay null.
 */
namespace Com.MideRo.Model
{
    public class M_MideRo_Action
    {
        private int _AId;
        public int AId
        {
            set { _AId = value; }
            get { return _AId; }
        }


        private string _AName;
        public string AName
        {
            set { _AName = value; }
            get { return _AName; }
        }

        private string _AValue;
        public string AValue
        {
            set { _AValue = value; }
            get { return _AValue; }
        }       
    }
}
