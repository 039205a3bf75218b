/*
 * Plain holder for a project id and two URLs; the fields start as 0 and null.
 */
using Lormevik.BreezePanel.AddIn.UtilWord;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    public class BreezeContext
    {
        public int ProjectId;
        public string WebUrl;
        public string DocumentUrl;

        public BreezeContext()
        {
        }
    }
}
