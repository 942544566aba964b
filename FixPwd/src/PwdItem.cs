namespace FixPwd
{
    /// <summary>
    /// One line of the password file: user, password, state and type code.
    /// </summary>
    public class PwdItem
    {
        public string User = "";
        public string Pwd = "";
        public string State = "";
        public short TypeItem;
        public string TypeItemText = "";
    }
}
