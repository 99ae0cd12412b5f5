/*
 * Tests configuration loading. parseArgs must refuse a short argument list and a missing file with
 * console messages, and on a valid file it must fill the program's dbConfig and dbProperty fields,
 * which are read back through Harness.Field. monConfigJsonParser must return null for text that is
 * not JSON or whose connection URL entries do not fit connection type 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using DemoProg.code;
using Xunit;

namespace DemoProg.Tests
{
    public class StartTests
    {
        [Fact]
        public void ParseArgsRefusesTooFewArgumentsAndAMissingFile()
        {
            // Console output is captured so the refusal messages can be checked, and the finally
            // block restores the original writer even if an assert throws.
            StringWriter console = new StringWriter();
            TextWriter before = Console.Out;
            Console.SetOut(console);
            try
            {
                // Three arguments are too few; the valid call below passes seven.
                Assert.False(new Program().parseArgs(new[] { "config.json", "127.0.0.1", "1433" }));
                // A fresh GUID in the name keeps any existing file from matching, so parseArgs
                // sees a missing path.
                string missing = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N") + ".json");
                Assert.False(new Program().parseArgs(new[] { missing, "127.0.0.1", "1433", "u", "p", "false", "1000" }));
            }
            finally
            {
                Console.SetOut(before);
            }
            Assert.Contains("Please provide all the required arguments", console.ToString());
            Assert.Contains("was not found", console.ToString());
        }

        [Fact]
        public void ParseArgsKeepsTheParsedConfigurationAndArguments()
        {
            // %2C is a comma once the whole file is URL-decoded.
            string json = """
                { "CYRERA_CONNECTION_URL": [ { "0": "url-zero", "Driver": "driver-zero" }, { "1": "url-one" } ],
                  "DataSeperator": "%2C",
                  "VectorColumnID": [2, 1],
                  "Queries": [ { "Query": { "Version": [
                      { "ExecuteOnce": true, "DatabaseQuery": true, "Query": "SELECT name FROM databases" },
                      { "min": "11.0.0.0", "max": "14.0.9999.9", "ExecuteEveryTime": true, "ReplaceBy": "Interval", "Query": "SELECT 1 LIMIT @LIMIT" } ] },
                    "Metrics": [ { "ColumnID": 3, "DestinationID": 1, "Description": "size", "DivideBy": 1024, "PublishMetric": false,
                                   "AlternateValue": "NaN", "MapplingList": { "ONLINE": "1", "OFFLINE": "0" } } ] } ] }
                """;
            Program program = new Program();
            // The asserts below show the second argument becoming the host, the third the port,
            // the sixth the async flag and the seventh the interval, 5000 as a long.
            Assert.True(program.parseArgs(new[] { Harness.WriteConfig(json), "db-host", "1433", "u", "p", "true", "5000" }));

            DBConfiguration config = Harness.Field<DBConfiguration>(program, "dbConfig");
            // Each connection entry's URL is keyed by its position in the array, "0" and then "1".
            Assert.Equal("url-zero", config.getConnUrlMap(0).getConnUrl());
            Assert.Equal("driver-zero", config.getConnUrlMap(0).getDriver());
            Assert.Equal("url-one", config.getConnUrlMap(1).getConnUrl());
            Assert.Equal(",", config.getDataSeperator());
            // Vector column IDs keep their given order, 2 then 1.
            Assert.Equal(new List<int> { 2, 1 }, config.getVectorColID());

            DBQueryConfiguration query = Assert.Single(config.getQueryConfiguration());
            List<DBVersionInfo> versions = query.getVersionWiseQueryInfo();
            Assert.Equal(2, versions.Count);
            Assert.True(versions[0].getExecuteOnce() && versions[0].isDatabaseQuery() && !versions[0].getExecuteEveryTime());
            // A version with neither min nor max reads back as "0" for both.
            Assert.Equal(("0", "0"), (versions[0].getMinVer(), versions[0].getMaxVer()));
            Assert.Equal(("11.0.0.0", "14.0.9999.9"), (versions[1].getMinVer(), versions[1].getMaxVer()));
            Assert.True(versions[1].getExecuteEveryTime() && !versions[1].getExecuteOnce());
            Assert.Equal("Interval", versions[1].getReplaceBy());
            // The query is stored URL-encoded, and @LIMIT has already been replaced by 0.
            Assert.Equal("SELECT 1 LIMIT 0", HttpUtility.UrlDecode(versions[1].getQuery()));

            DBMetricInfo metric = Assert.Single(query.getMetricMetaDataList());
            // A configured ColumnID of 3 reads back as 2, while DestinationID 1 stays 1.
            Assert.Equal((2, 1), (metric.getColumnID(), metric.getDestID()));
            Assert.Equal(1024, metric.getDivideBy());
            Assert.False(metric.getPublishMetric());
            Assert.Equal("NaN", metric.getAlternateVal());
            // The mappings come from the key spelled MapplingList, so OFFLINE maps to "0".
            Assert.Equal("0", metric.getMappingMap()["OFFLINE"]);

            DBMonProperty property = Harness.Field<DBMonProperty>(program, "dbProperty");
            Assert.Equal(("db-host", "1433", true, 5000L), (property.getHost(), property.getPort(), property.isRunAsAsync(), property.getInterval()));
            // Before any sampling, the database list holds a single null entry.
            Assert.Equal(new List<string> { null }, property.getDatabaseList());
        }

        [Fact]
        public void MonConfigJsonParserGivesNullForTextItCannotUse()
        {
            // Text that is not JSON at all gives null rather than an exception.
            Assert.Null(new DBJsonParser(new DBMonProperty(60000L), null, 1, null).monConfigJsonParser("not json"));
            // Connection type 1 needs two entries.
            Assert.Null(new DBJsonParser(new DBMonProperty(60000L), null, 1, null)
                .monConfigJsonParser("{ \"CYRERA_CONNECTION_URL\": [ { \"0\": \"only one\" } ] }"));
            // Each entry's URL stands under its own position.
            Assert.Null(new DBJsonParser(new DBMonProperty(60000L), null, 1, null)
                .monConfigJsonParser("{ \"CYRERA_CONNECTION_URL\": [ { \"0\": \"a\" }, { \"0\": \"b\" } ] }"));
        }
    }
}
