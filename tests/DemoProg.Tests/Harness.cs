using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DemoProg.code;
using SqlServerStandIn;
using Xunit;

// The program logs to fixed files in the working directory, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DemoProg.Tests
{
    /// <summary>
    /// One SQL Server stand-in for all tests, on a free port, over a SQLite file seeded from
    /// stubs/seed.sql, and the steps of Program.runOnce run the way it joins them.
    /// </summary>
    public static class Harness
    {
        public const string User = "monitor", Password = "Stand-In-Pass1";
        public static readonly string Root = FindRoot();
        public static readonly StandInServer Server = StartServer();

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "seed.sql")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        private static StandInServer StartServer()
        {
            StandInServer server = new StandInServer(Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db"), User, Password);
            server.RunSql(File.ReadAllText(Path.Combine(Root, "stubs", "seed.sql")));
            server.Start(0);
            return server;
        }

        public static T Field<T>(Program program, string name)
        {
            return (T)typeof(Program).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program);
        }

        public static string WriteConfig(string json)
        {
            string path = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, json);
            return path;
        }

        public static string[] Args(string configFile, bool async = false, string password = Password, string interval = "1000")
        {
            return new[] { configFile, "127.0.0.1", Server.Port.ToString(), User, password, async ? "true" : "false", interval };
        }

        /// <summary>
        /// A configuration with the given top-level keys and one query whose version entries and
        /// metrics are given as JSON.
        /// </summary>
        public static string Config(string topLevel, string versions, params string[] metrics)
        {
            return "{ " + topLevel + ", \"Queries\": [ { \"Query\": { \"Version\": [ " + versions
                + " ] }, \"Metrics\": [ " + string.Join(", ", metrics) + " ] } ] }";
        }

        /// <summary>
        /// A metric that prints column id at position id.
        /// </summary>
        public static string Column(int id)
        {
            return "{ \"ColumnID\": " + id + ", \"DestinationID\": " + id + ", \"Description\": \"column " + id + "\" }";
        }

        /// <summary>
        /// Parses the arguments as Main does (setup sees the property first), then runs the cycles
        /// of runOnce, each logging its error as runOnce does, and returns the data lines they
        /// wrote. beforeCycle is called with each cycle's number before it runs.
        /// </summary>
        public static List<string> Sample(string json, int cycles = 1, bool async = false, Action<DBMonProperty> setup = null,
            Action<int> beforeCycle = null, string interval = "1000")
        {
            Program program = new Program();
            DBMonProperty property = Field<DBMonProperty>(program, "dbProperty");
            setup?.Invoke(property);
            Assert.True(program.parseArgs(Args(WriteConfig(json), async, interval: interval)));
            DBMonGenericExecutor executor = new DBMonGenericExecutor();
            executor.initialize(Field<DBConfiguration>(program, "dbConfig"), property);
            long start = Length("datalog.txt");
            try
            {
                for (int cycle = 0; cycle < cycles; cycle++)
                {
                    beforeCycle?.Invoke(cycle);
                    try
                    {
                        executor.createConnection(property);
                        executor.setAndExecuteQuery();
                        program.printData(executor);
                    }
                    catch (Exception ex)
                    {
                        DordatorLogger.ErrorLog("Program", "runOnce", "", "", "Caught error in RunOnce " + ex);
                    }
                }
            }
            finally
            {
                executor.closeDBConnection();
            }
            return Lines("datalog.txt", start);
        }

        public static long Length(string file)
        {
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        /// <summary>
        /// The non-empty lines written to a log file from offset on, without their timestamp.
        /// </summary>
        public static List<string> Lines(string file, long offset)
        {
            if (!File.Exists(file))
                return new List<string>();
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                string text = new StreamReader(stream).ReadToEnd();
                return text.Split('\n').Where(line => line.Length > 0)
                    .Select(line => line.Length >= 22 && line.Substring(19, 3) == " - " ? line.Substring(22) : line).ToList();
            }
        }
    }
}
