using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Word2013.UtilWord;
using Xunit;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>010 Word 2013 started in the host: the Word jobs, and what only it does.</summary>
    public class Word2013Tests : WordJobs
    {
        protected override string AddIn { get { return "Lormevik.BreezePanel.Word2013.dll"; } }
        protected override string AddinType { get { return "word2013"; } }

        [Fact]
        public void BreezePropertiesAreKeptAsOneCustomXmlPartAndReadBackWithDefaultsWhenAbsent()
        {
            object missing = System.Type.Missing;
            Document document = new Application().Documents.Add(ref missing, ref missing, ref missing, ref missing);
            Assert.NotNull(UtilCustomXml.GetProperties(document));
            UtilCustomXml.SaveProperties(document, "Other", "<Other/>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties><Old/></BreezeProperties>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties />");
            Assert.Equal("<BreezeProperties />", UtilCustomXml.GetProperties(document, "BreezeProperties"));
            Assert.Equal("<Other/>", UtilCustomXml.GetProperties(document, "Other"));
            Assert.Equal(string.Empty, UtilCustomXml.GetProperties(document, "Missing"));
        }
    }
}
