/*
 * Checks XmlXPathReader's JSON answers to XPath queries and its depth and filter options. It also
 * checks loading from a code page 1251 file and removing nodes by path, all on a small two-item
 * document.
 */
using System.IO;
using System.Text;
using IfaceControlLib;
using Xunit;

// WinForms under Mono is not safe across threads, and the control's tests share one log file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IfaceControlLib.Tests
{
	public class XmlXPathReaderTests
	{
		private const string Xml = "<root><item id=\"1\" name=\"a\">text<sub x=\"y\"/></item><item id=\"2\"/></root>";

		private static XmlXPathReader Loaded()
		{
			XmlXPathReader reader = new XmlXPathReader();
			reader.LoadXml(Xml);
			return reader;
		}

		[Fact]
		public void GetJSONStringFollowsDepthAndFilter()
		{
			XmlXPathReader reader = Loaded();
			// Attributes appear as "_"-prefixed keys, element text as "__value", and child
			// elements in a "_" array; depth "0" drops the children, and filter "_id,_sub" keeps
			// only the id attribute and sub children.
			Assert.Equal("[{\"item\":{\"_id\":\"1\",\"_name\":\"a\",\"__value\":\"text\",\"_\":[{\"sub\":{\"_x\":\"y\"}}]}}]",
				reader.getJSONString("/root/item[1]", "", ""));
			Assert.Equal("[{\"item\":{\"_id\":\"1\",\"_name\":\"a\",\"__value\":\"text\"}}]",
				reader.getJSONString("/root/item[1]", "0", ""));
			Assert.Equal("[{\"item\":{\"_id\":\"1\",\"_\":[{\"sub\":{\"_x\":\"y\"}}]}},{\"item\":{\"_id\":\"2\"}}]",
				reader.getJSONString("/root/item", "", "_id,_sub"));
		}

		[Fact]
		public void GetJSONStringAnswersAttributesTextAndCount()
		{
			XmlXPathReader reader = Loaded();
			// Attributes come back as one-key objects, text() as plain strings, and count() as a
			// bare number.
			Assert.Equal("[{\"_id\":\"1\"},{\"_id\":\"2\"}]", reader.getJSONString("/root/item/@id", "", ""));
			Assert.Equal("[\"text\"]", reader.getJSONString("/root/item/text()", "", ""));
			Assert.Equal("2", reader.getJSONString("count(/root/item)", "", ""));

			// CDATA content comes back unescaped as ordinary text.
			reader.LoadXml("<root><note><![CDATA[a<b]]></note></root>");
			Assert.Equal("[{\"note\":{\"__value\":\"a<b\"}}]", reader.getJSONString("/root/note", "", ""));
			Assert.Equal("[\"a<b\"]", reader.getJSONString("/root/note/text()", "", ""));
		}

		[Fact]
		public void GetJSONStringIsEmptyForInvalidPathOrNothingLoaded()
		{
			// A malformed path and a reader with no document both give an empty string rather than
			// an exception.
			Assert.Equal("", Loaded().getJSONString("/root/[", "", ""));
			Assert.Equal("", new XmlXPathReader().getJSONString("/root", "", ""));
		}

		[Fact]
		public void LoadXmlFNReadsCodePage1251AndKeepsDocumentWithoutFile()
		{
			string fileName = Path.GetTempFileName();
			File.WriteAllText(fileName, "<root><item name=\"Привет\"/></root>", Encoding.GetEncoding(1251));
			XmlXPathReader reader = new XmlXPathReader();
			reader.LoadXmlFN(fileName);
			File.Delete(fileName);
			Assert.Equal("[{\"_name\":\"Привет\"}]", reader.getJSONString("/root/item/@name", "", ""));

			// An empty name and a deleted file leave the earlier document loaded.
			reader.LoadXmlFN("");
			reader.LoadXmlFN(fileName);
			Assert.Equal("[{\"_name\":\"Привет\"}]", reader.getJSONString("/root/item/@name", "", ""));
		}

		[Fact]
		public void FilterXMLRemovesSelectedNodes()
		{
			XmlXPathReader reader = Loaded();
			// Nodes matching the path are removed: item 1 goes, so one item with id 2 remains.
			reader.filterXML("/root/item[@id!=\"2\"]");
			Assert.Equal("1", reader.getJSONString("count(/root/item)", "", ""));
			Assert.Equal("[{\"_id\":\"2\"}]", reader.getJSONString("/root/item/@id", "", ""));
		}
	}
}
