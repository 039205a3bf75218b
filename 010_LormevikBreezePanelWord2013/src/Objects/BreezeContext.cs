/*
 * Holds a project id and two URLs, with no behavior.
 */
namespace Lormevik.BreezePanel.Word2013.Objects
{
    public class BreezeContext
    {
        public int ProjectId;

        public string WebUrl;

        public string DocumentUrl;
    }
}
