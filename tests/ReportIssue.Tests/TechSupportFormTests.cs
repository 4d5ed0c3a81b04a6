/*
 * Checks how the support form data is built: the query copy shares the commit data's view state
 * but targets the question drop-down, and the product id falls back to the first product.
 */
using brataza.ReportIssue.TechSupportServices;
using Xunit;

namespace ReportIssue.Tests
{
    public class TechSupportFormTests
    {
        [Fact]
        public void QueryCarriesTheFormStateAndAsksForTechnicalProblems()
        {
            // GetFormDataForCommit returns the same instance each call, so this view state is what
            // the query is expected to copy.
            TechSupportServiceDatabase.GetFormDataForCommit().__VIEWSTATE = "state-1";

            FormData query = TechSupportServiceDatabase.GetFormDataForQuery();

            Assert.Equal("state-1", query.__VIEWSTATE);
            Assert.Equal("ddl_question", query.__EVENTTARGET);
            Assert.Equal("TECHPROBLEM", query.ddl_question);
            Assert.Equal("0", query.ddl_product);
            // Only the commit form carries the send button value; the query is a separate object
            // with btn_Send unset.
            Assert.Null(query.btn_Send);
            Assert.Equal("Send", TechSupportServiceDatabase.GetFormDataForCommit().btn_Send);
            Assert.NotSame(TechSupportServiceDatabase.GetFormDataForCommit(), query);
        }

        [Fact]
        public void ProductIdFallsBackToTheFirstProduct()
        {
            Assert.Null(TechSupportServiceDatabase.GetProductId4TechSupport("Ellemex 2020"));
            // Products is static, so this assignment stays in place for any later reader.
            TechSupportServiceDatabase.Products = new[] { new Item { Name = "Ellemex 2019", Id = "P19" }, new Item { Name = "Ellemex 2020", Id = "P20" } };

            Assert.Equal("P20", TechSupportServiceDatabase.GetProductId4TechSupport("Ellemex 2020"));
            // An unmatched name gets P19, the first entry's id.
            Assert.Equal("P19", TechSupportServiceDatabase.GetProductId4TechSupport("Ellemex 2021"));
        }
    }
}
