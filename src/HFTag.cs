/*
 * A mutable name/value pair, both empty by default; HotFolder holds a list of these.
 */
namespace PatchProgram
{
    public class HFTag
    {
        private string m_name = "";
        private string m_value = "";

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
