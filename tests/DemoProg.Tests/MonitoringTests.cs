using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DemoProg.code;
using Xunit;

namespace DemoProg.Tests
{
    /// <summary>
    /// The monitoring jobs against the SQL Server stand-in.
    /// </summary>
    public class MonitoringTests
    {
        /// <summary>
        /// A version-entry fragment that the tests splice into their JSON so that the query runs on
        /// every cycle.
        /// </summary>
        private const string EveryTime = "\"ExecuteEveryTime\": true";

        /// <summary>
        /// The example configuration from stubs, used by the process test and the keyed-output
        /// test; the expected lines follow from it and from stubs/seed.sql.
        /// </summary>
        private static readonly string ExampleFile = Path.Combine(Harness.Root, "stubs", "monitor.json");

        [Fact]
        public void ProgramSamplesEveryIntervalAndRetriesAfterAFailedLogin()
        {
            // Each process gets its own fresh working directory, because the program writes
            // datalog.txt and errorlog.txt into the working directory and the two runs must not
            // mix their logs.
            string good = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sample-" + Guid.NewGuid().ToString("N"))).FullName;
            string bad = Directory.CreateDirectory(good + "-bad").FullName;
            Func<int> loginErrors = () => Harness.Lines(Path.Combine(bad, "errorlog.txt"), 0).Count(line => line.Contains("Login failed for user 'monitor'."));
            using (Process sampling = Start(good, Harness.Args(ExampleFile, interval: "500")))
            using (Process refused = Start(bad, Harness.Args(ExampleFile, password: "wrong", interval: "500")))
            {
                // The wait ends once there are six data lines and two login failures, or after at
                // most 600 × 100 ms = 60 s, whichever comes first.
                Func<bool> done = () => Harness.Lines(Path.Combine(good, "datalog.txt"), 0).Count >= 6 && loginErrors() >= 2;
                for (int wait = 0; wait < 600 && !done(); wait++)
                    Thread.Sleep(100);
                // Kill(true) also ends the processes' child processes; after this, both log files
                // are only read.
                sampling.Kill(true);
                refused.Kill(true);
            }
            List<string> samples = Harness.Lines(Path.Combine(good, "datalog.txt"), 0);
            // The trailing 500 is the interval argument, so seeing this line at least twice shows
            // that sampling repeats. The joined samples become the failure message.
            Assert.True(samples.Count(line => line == "standin_sql01>master|standin_sql01 master 8192 2097152 3 1 500 ") >= 2, string.Join("\n", samples));
            // Two logged failures show that the refused process keeps trying after its first
            // failed login instead of exiting.
            Assert.True(loginErrors() >= 2);
            // With a refused login, no data line may appear.
            Assert.Empty(Harness.Lines(Path.Combine(bad, "datalog.txt"), 0));
        }

        private static Process Start(string directory, string[] args)
        {
            // The built DemoProg.dll is run through dotnet from the test output directory, and
            // ArgumentList passes each argument as it is.
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = directory, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DemoProg.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            return Process.Start(start);
        }

        [Fact]
        public void TheVersionEntryThatFitsTheServerVersionIsRun()
        {
            // The probe table stands in for the server's version query; its version column is the
            // value the entries' min and max are matched against.
            Harness.Server.RunSql("DROP TABLE IF EXISTS version_probe; CREATE TABLE version_probe (version TEXT, name TEXT);"
                + " INSERT INTO version_probe VALUES ('15.0.2000.5', 'probe-sql');");
            string versionQuery = """
                { "DataSeperator": ",", "Queries": [
                  { "Query": { "Version": [ { "ExecuteOnce": true, "Query": "SELECT version, name FROM version_probe" } ] },
                    "Metrics": [ { "ColumnID": 1, "DestinationID": 1, "Description": "version" },
                                 { "ColumnID": 2, "DestinationID": 2, "Description": "servername" } ] },
                """;
            // The second metric has no ColumnID and is expected to take the servername value from
            // the ExecuteOnce query.
            string entries = """
                  { "Query": { "Version": [
                      { "min": "9.0.0.0", "max": "14.0.9999.9", "ExecuteEveryTime": true, "Query": "SELECT 'entry for 9 to 14'" },
                      { "min": "15.0.0.0", "ExecuteEveryTime": true, "Query": "SELECT 'entry from 15'" } ] },
                    "Metrics": [ { "ColumnID": 1, "DestinationID": 1, "Description": "entry" },
                                 { "DestinationID": 2, "Description": "servername" } ] }
                """;
            // The query list is left open in versionQuery, so that entries can be added once or
            // twice before it is closed here.
            string json = versionQuery + entries + " ] }";
            DBMonProperty property = null;
            // The setup callback only captures the property, so that the version it was given can
            // be checked after sampling.
            Assert.Equal(new[] { "entry from 15,probe-sql" }, Harness.Sample(json, setup: p => property = p));
            // "15.0.2000.5" is expected to read as 15020005, that is 15 × 1000000 + 2000 × 10 + 5.
            Assert.Equal(15020005, property.getVersion());
            // A later query's entries are matched too, not cut short at its first one; the last
            // query is the one run.
            Assert.Equal(new[] { "entry from 15,probe-sql" }, Harness.Sample(versionQuery + entries + ", " + entries + " ] }"));

            Harness.Server.RunSql("UPDATE version_probe SET version = '14.0.1000.1'");
            Assert.Equal(new[] { "entry for 9 to 14,probe-sql" }, Harness.Sample(json));
        }

        [Fact]
        public void KeyedOutputPrintsOneVectorLineARow()
        {
            // There is one line per row of the seeded databases, in name order; the trailing 1000
            // is Harness.Args' default interval.
            Assert.Equal(new[]
            {
                "standin_sql01>inventory|standin_sql01 inventory 131072 16777216 0 -1 1000 ",
                "standin_sql01>master|standin_sql01 master 8192 2097152 3 1 1000 ",
                "standin_sql01>sales|standin_sql01 sales 524288 67108864 12 1 1000 ",
            }, Harness.Sample(File.ReadAllText(ExampleFile)));
        }

        [Fact]
        public void ListOutputJoinsARowsValuesByTheSeparator()
        {
            // ORDER BY fixes the row order, because Assert.Equal compares the lines in sequence.
            string versions = "{ " + EveryTime + ", \"Query\": \"SELECT name, 'x' FROM databases ORDER BY name\" }";
            Assert.Equal(new[] { "inventory,x", "master,x", "sales,x" },
                Harness.Sample(Harness.Config("\"DataSeperator\": \",\"", versions, Harness.Column(1), Harness.Column(2))));
            // Only a comma loses the separator at the end.
            Assert.Equal(new[] { "inventory;x;", "master;x;", "sales;x;" },
                Harness.Sample(Harness.Config("\"DataSeperator\": \";\"", versions, Harness.Column(1), Harness.Column(2))));
        }

        [Fact]
        public void TheMainQueryRunsOncePerListedDatabaseInTurnAndAtOnce()
        {
            // The recursive CTE fills numbers with 1 to 400, so each database's run yields 400
            // rows and the whole run 3 × 400 = 1200 lines.
            Harness.Server.RunSql("DROP TABLE IF EXISTS numbers; CREATE TABLE numbers (n INTEGER);"
                + " WITH RECURSIVE c(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM c WHERE n < 400) INSERT INTO numbers SELECT n FROM c;");
            string json = """
                { "DataSeperator": ",", "Queries": [
                  { "Query": { "Version": [ { "ExecuteOnce": true, "DatabaseQuery": true, "Query": "SELECT name FROM databases" } ] } },
                  { "Query": { "Version": [ { "ExecuteEveryTime": true, "Query": "SELECT '$(Instance)', n FROM numbers" } ] },
                    "Metrics": [ { "ColumnID": 1, "DestinationID": 1, "Description": "database" },
                                 { "ColumnID": 2, "DestinationID": 2, "Description": "n" } ] } ] }
                """;
            // Each line is expected to begin with the database name put in for $(Instance),
            // followed by n.
            IEnumerable<string> expected = new[] { "inventory", "master", "sales" }
                .SelectMany(database => Enumerable.Range(1, 400).Select(n => database + "," + n)).OrderBy(line => line);
            // Both sides are sorted, because the order of the per-database runs is not fixed,
            // least of all in the async run.
            Assert.Equal(expected, Harness.Sample(json).OrderBy(line => line));
            Assert.Equal(expected, Harness.Sample(json, async: true).OrderBy(line => line));
        }

        [Fact]
        public void RowWiseDataMakesOneRecordThroughColumnKeys()
        {
            // Each metric picks the row whose counter_name equals its ColumnKey. The -1 of Lock
            // Waits/sec is listed in SkipVal and so is expected to print as its AlternateValue,
            // and the counter that has no row prints NaN too.
            string json = Harness.Config("\"DataSeperator\": \",\", \"FetchRowWiseData\": true",
                "{ " + EveryTime + ", \"Query\": \"SELECT counter_name, cntr_value FROM perf_counters\" }",
                "{ \"ColumnKey\": \"Page life expectancy\", \"DestinationID\": 1, \"Description\": \"page life\" }",
                "{ \"ColumnKey\": \"Lock Waits/sec\", \"DestinationID\": 2, \"Description\": \"lock waits\", \"SkipVal\": [\"-1\"], \"AlternateValue\": \"NaN\" }",
                "{ \"ColumnKey\": \"Batch Requests/sec\", \"DestinationID\": 3, \"Description\": \"batches\" }",
                "{ \"ColumnKey\": \"No such counter\", \"DestinationID\": 4, \"Description\": \"missing\", \"AlternateValue\": \"NaN\" }");
            Assert.Equal(new[] { "3600,NaN,120,NaN" }, Harness.Sample(json));
        }

        [Fact]
        public void ValueRulesShapeEachValue()
        {
            // zeroblob(600) gives 600 zero bytes, hex turns them into 1200 '0' digits, and replace
            // makes those 1200 'x', which exceeds what MaxSize 1 lets through.
            Harness.Server.RunSql("DROP TABLE IF EXISTS rule_probe;"
                + " CREATE TABLE rule_probe (encoded TEXT, html TEXT, spaced TEXT, state TEXT, statement TEXT, long TEXT, plain TEXT, missing TEXT);"
                + " INSERT INTO rule_probe VALUES ('A%20b%2Fc', '&lt;b&gt;', 'a b' || char(10) || 'c-d', 'ONLINE',"
                + " 'SELECT * FROM t WHERE id = 42 AND code = 7', replace(hex(zeroblob(600)), '0', 'x'), 'a b&c', NULL);");
            // Column 7 feeds five metrics, so encode, hash, MD5 and prefix are each checked on the
            // same input "a b&c".
            string json = Harness.Config("\"DataSeperator\": \",\"",
                "{ " + EveryTime + ", \"Query\": \"SELECT * FROM rule_probe\" }",
                "{ \"ColumnID\": 1, \"DestinationID\": 1, \"Description\": \"decode\", \"Decode\": true }",
                "{ \"ColumnID\": 2, \"DestinationID\": 2, \"Description\": \"html\", \"HtmlDecode\": true }",
                "{ \"ColumnID\": 3, \"DestinationID\": 3, \"Description\": \"replace\", \"ReplaceBy\": [\"space:nospace\", \"newline:nospace\", \"-:_\"] }",
                "{ \"ColumnID\": 4, \"DestinationID\": 4, \"Description\": \"map\", \"MapplingList\": { \"ONLINE\": \"1\", \"OFFLINE\": \"0\" }, \"AlternateValue\": \"-1\" }",
                "{ \"ColumnID\": 5, \"DestinationID\": 5, \"Description\": \"digest\", \"ConvertDigest\": true, \"DigestList\": [\"[0-9]{1,}\"], \"ReplacePattern\": \"?\" }",
                "{ \"ColumnID\": 6, \"DestinationID\": 6, \"Description\": \"size\", \"MaxSize\": 1 }",
                "{ \"ColumnID\": 7, \"DestinationID\": 7, \"Description\": \"encode\", \"Encode\": true }",
                "{ \"ColumnID\": 7, \"DestinationID\": 8, \"Description\": \"hash\", \"ConvertToHashCode\": true }",
                "{ \"ColumnID\": 7, \"DestinationID\": 9, \"Description\": \"md5\", \"ConvertToMD5\": true }",
                "{ \"ColumnID\": 7, \"DestinationID\": 10, \"Description\": \"prefix\", \"PrefixAppend\": \"db:\" }",
                "{ \"ColumnID\": 8, \"DestinationID\": 11, \"Description\": \"alternate\", \"AlternateValue\": \"none\" }",
                "{ \"DestinationID\": 12, \"Description\": \"md5 of decode\", \"ConvertToMD5\": true, \"convertToMD5Id\": 1 }",
                "{ \"DestinationID\": 13, \"Description\": \"servername\" }",
                "{ \"DestinationID\": 14, \"Description\": \"MonitorInterval\" }");
            // The setup gives a vector prefix with a space, which the servername metric is
            // expected to print as Probe_Host followed by the host in brackets.
            List<string> lines = Harness.Sample(json, setup: p => { p.setVectorPrefix("Probe Host"); p.setServerNameFormat("vectorPrefixHost"); });

            // The MaxSize 1 value is expected to keep 1000 of the 1200 x's and then add the
            // partial-data marker. The hash and MD5 of "a b&c" are expected of "ab&c", without the
            // space, whereas the prefix keeps it. The decoded "A b/c" is expected to be hashed as
            // "ab/c".
            string[] expected =
            {
                "A b/c", "<b>", "abc_d", "1", "SELECT * FROM t WHERE id = ? AND code = ?", new string('x', 1000) + "....Partial Data",
                "a+b%26c", "ab&c".GetHashCode().ToString(), Md5("ab&c"), "db:a b&c", "none", Md5("ab/c"), "Probe_Host(127.0.0.1)", "1000",
            };
            // Assert.Single requires exactly one row; splitting on commas only works because none
            // of the 14 expected values holds a comma.
            Assert.Equal(expected, Assert.Single(lines).Split(','));
        }

        private static string Md5(string text)
        {
            // Convert.ToHexString gives uppercase hex of the UTF-8 bytes' MD5, which is the form
            // the digest columns are expected in.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void PlaceholdersAreFilledOrSentAsParameters()
        {
            // Worked numbers for the cases below: 5000 − 1 × 1000 − 1 × 1000 = 3000 for both time
            // placeholders; @Interval is the 1000 ms interval argument and a threshold of 3 comes
            // out as 3000; cumulatively, 60000 − 5 × 1000 − 2000 = 53000.
            string[] two = { Harness.Column(1), Harness.Column(2) };
            // $TEST_RUN and @LIMIT are filled in when the file is read.
            Assert.Equal(new[] { "7,inventory", "7,master" }, Harness.Sample(Harness.Config("\"DataSeperator\": \",\"",
                "{ " + EveryTime + ", \"Query\": \"SELECT '$TEST_RUN', name FROM databases ORDER BY name LIMIT @LIMIT\" }", two),
                setup: p => { p.setTestRunParamValue(7); p.setLimit(2); }));
            // The time placeholders go as SQL parameters: current time less the epoch difference
            // and the delay, both in seconds.
            Assert.Equal(new[] { "3000,3000" }, Harness.Sample(Harness.Config("\"DataSeperator\": \",\"",
                "{ " + EveryTime + ", \"Query\": \"SELECT $CURR_TIMESTAMP, $CURR_TIME\" }", two),
                setup: p => { p.setCurrTime(5000); p.setQualatraEpocDiff(1); p.setDelayInterval(1); }));
            // A version entry's ReplaceBy fills the interval and threshold.
            Assert.Equal(new[] { "1000,3000" }, Harness.Sample(Harness.Config("\"DataSeperator\": \",\"",
                "{ " + EveryTime + ", \"ReplaceBy\": \"Interval\", \"Query\": \"SELECT @Interval, @Threshold\" }", two),
                setup: p => p.setThreshold(3)));
            // A cumulative interval loses the delay (in seconds) and the query delay (in ms).
            Assert.Equal(new[] { "53000" }, Harness.Sample(Harness.Config("\"DataSeperator\": \",\", \"Cumulative\": true",
                "{ " + EveryTime + ", \"ReplaceBy\": \"Interval\", \"Query\": \"SELECT @Interval\" }", Harness.Column(1)),
                setup: p => { p.setDelayInterval(5); p.setQueryDelayInMS(2000); }, interval: "60000"));
            // @IntervalInSec is expected to pass the property's 30 through unchanged.
            Assert.Equal(new[] { "30" }, Harness.Sample(Harness.Config("\"DataSeperator\": \",\"",
                "{ " + EveryTime + ", \"ReplaceBy\": \"IntervalInSec\", \"Query\": \"SELECT @IntervalInSec\" }", Harness.Column(1)),
                setup: p => p.setIntervalInSec(30)));
            // A cumulative query on the previous time waits until there is one.
            string cumulative = Harness.Config("\"DataSeperator\": \",\", \"Cumulative\": true",
                "{ " + EveryTime + ", \"Query\": \"SELECT $PREV_TIMESTAMP\" }", Harness.Column(1));
            // With no previous time set, the cumulative query yields no line at all.
            Assert.Empty(Harness.Sample(cumulative));
            // The previous time 3000 less the delay of 1 × 1000 gives 2000.
            Assert.Equal(new[] { "2000" }, Harness.Sample(cumulative, setup: p => { p.setPrevTime(3000); p.setDelayInterval(1); }));
        }
    }
}
