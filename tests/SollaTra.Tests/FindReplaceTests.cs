/*
 * Runs one docx through the whole find-and-replace job, then checks the counts, the rewritten text
 * of its body, header and table cell, and the log written beside the input.
 */
using LorsaNex;
using SollaTra.Common;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SollaTra.Tests
{
    public class FindReplaceTests
    {
        [Fact]
        public async Task ReplacesTextInBodyHeaderAndTableOfADocx()
        {
            using (var folder = new TestFolder())
            {
                string input = Engine.Docx(Path.Combine(folder.Sub("in"), "report.docx"), "The old plan for the world", "old header", "old cell");
                string output = folder.Sub("out");
                // Worked count: "old" occurs in the body, the header and the cell, and "world"
                // once, so four substitutions.
                ExcelReader reader = await Engine.Run(input, Engine.Settings(output), Engine.Find("old", "new"), Engine.Find("world", "earth"));

                Assert.Equal(0, reader.numberOfErrors);
                Assert.Equal(4, reader.numberOfSubstitutions);
                string result = Path.Combine(output, "report.docx");
                Assert.Equal("The new plan for the earthnew cell|new header", Engine.Text(result, "word/"));
                Assert.Contains("Completed successfully", File.ReadAllText(Path.Combine(folder.Root, "in", "log.csv")));
            }
        }
    }
}
