/*
 * Runs the sampler against tables each test creates and checks the printed rows. The tests cover
 * three cases: repeated cycles must not duplicate or carry over rows, one failing database must
 * not stop the others, and a later cycle must recover after every database failed.
 */
using System.Linq;
using Xunit;

namespace DemoProg.Tests
{
    /// <summary>
    /// What one sample prints when the program samples again and again.
    /// </summary>
    public class SampleTests
    {
        [Fact]
        public void EachCyclePrintsItsOwnRowsOnce()
        {
            string json = Harness.Config("\"DataSeperator\": \",\"",
                "{ \"ExecuteEveryTime\": true, \"Query\": \"SELECT name FROM databases ORDER BY name\" }", Harness.Column(1));
            // The name query is ordered, so every cycle prints the same three names in the same
            // order, and two cycles give exactly two copies.
            Assert.Equal(new[] { "inventory", "master", "sales", "inventory", "master", "sales" }, Harness.Sample(json, cycles: 2));
        }

        [Fact]
        public void ACycleWithOneFailedDatabasePrintsTheOtherAndReportsTheFailureOnce()
        {
            // Only good_db gets a rows table, so the per-database query for bad_db fails with no
            // such table.
            Harness.Server.RunSql("DROP TABLE IF EXISTS two_databases; CREATE TABLE two_databases (name TEXT);"
                + " INSERT INTO two_databases VALUES ('good_db'), ('bad_db');"
                + " DROP TABLE IF EXISTS good_db_rows; CREATE TABLE good_db_rows (value TEXT); INSERT INTO good_db_rows VALUES ('kept');");
            long errors = Harness.Length("errorlog.txt");
            Assert.Equal(new[] { "good_db,kept" }, Harness.Sample(PerDatabase("two_databases")));
            // The failure must be logged exactly once, with the SQLite message embedded.
            Assert.Single(Harness.Lines("errorlog.txt", errors),
                line => line == "Error in fetching data for databases - SQLite Error 1: 'no such table: bad_db_rows'.");
        }

        [Fact]
        public void ACycleAfterOneWhereEveryDatabaseFailedPrintsTheDatabasesThatWork()
        {
            Harness.Server.RunSql("DROP TABLE IF EXISTS flaky_databases; CREATE TABLE flaky_databases (name TEXT);"
                + " INSERT INTO flaky_databases VALUES ('flaky_a'), ('flaky_b'); DROP TABLE IF EXISTS flaky_a_rows;");
            // No flaky_a_rows table exists during the first cycle, so the single expected row
            // comes from the second cycle.
            Assert.Equal(new[] { "flaky_a,back" }, Harness.Sample(PerDatabase("flaky_databases"), cycles: 2, beforeCycle: cycle =>
            {
                if (cycle == 1)
                    Harness.Server.RunSql("CREATE TABLE flaky_a_rows (value TEXT); INSERT INTO flaky_a_rows VALUES ('back');");
            }));
        }

        /// <summary>
        /// Reads the databases from the given table, then each database's value from its own table.
        /// </summary>
        private static string PerDatabase(string databaseTable)
        {
            // The first query runs once and lists the database names. The second runs every cycle
            // with $(Instance) set to each name, and its two metrics print database then value
            // joined by the comma, e.g. good_db,kept.
            return """
                { "DataSeperator": ",", "Queries": [
                  { "Query": { "Version": [ { "ExecuteOnce": true, "DatabaseQuery": true, "Query": "SELECT name FROM TABLE" } ] } },
                  { "Query": { "Version": [ { "ExecuteEveryTime": true, "Query": "SELECT '$(Instance)', value FROM $(Instance)_rows" } ] },
                    "Metrics": [ { "ColumnID": 1, "DestinationID": 1, "Description": "database" },
                                 { "ColumnID": 2, "DestinationID": 2, "Description": "value" } ] } ] }
                """.Replace("TABLE", databaseTable);
        }
    }
}
