/*
 * Polls a database on a fixed interval and appends each sample's result rows to a data log. Main
 * passes the command line to parseArgs, which parses the JSON configuration file into a
 * DBConfiguration and copies connection settings into a shared DBMonProperty. runOnce depends on
 * both, so it must run only after parseArgs succeeds. It loops forever through an executor that
 * connects and runs queries, and printData then writes out and clears the executor's result
 * collections through sendData. DordatorLogger appends timestamped lines to three files, and
 * DBDataModel turns one row's indexed values into a separated line scaled by metric settings.
 */
using DemoProg.code;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

public class Program
{
   /// <summary>
   /// Every DordatorLogger call in this file is static, so this field stays null and is only handed
   /// to the DBJsonParser constructor.
   /// </summary>
   protected DordatorLogger dordatorLogger = null;
                /// <summary>
                /// Filled by parseArgs from the JSON file and read by runOnce and printData; it
                /// stays null if the file is empty.
                /// </summary>
                private DBConfiguration dbConfig = null;
                /// <summary>
                /// Created with 60000L before any argument is read. The same object goes to the
                /// JSON parser, to the executor's initialize, and to every createConnection call.
                /// </summary>
                private DBMonProperty dbProperty = new DBMonProperty(60000L);

                /// <summary>
                /// Exits quietly when parseArgs reports a problem; otherwise runOnce never returns,
                /// so the process runs until it is stopped or an exception escapes.
                /// </summary>
                static void Main(string[] args)
                {
                        Program program = new Program();

                        bool ret = program.parseArgs(args);
                        if (ret==false )
                                return;

                        program.runOnce();
                }

                /// <summary>
                /// Expects seven positional arguments: config path, host, port, user name,
                /// password, async flag and interval in milliseconds; extra arguments are ignored.
                /// Returns false for too few arguments or any failure reading or parsing the file.
                /// </summary>
                public bool parseArgs(string [] args)
                {
                        if(args.Length < 7)
                        {
                                Console.WriteLine("Please provide all the required arguments");
                                DordatorLogger.ErrorLog("Program", "parseArgs", "", "", "Please provide all the required arguments");
                                return false;
                        }

                        string jsonFilePath = args[0];
                        try
                        {
                                string dbConfigJson = File.ReadAllText(jsonFilePath);
                                // The whole file text is copied into log.txt before it is parsed.
                                DordatorLogger.Log("Program", "parseArgs", "", "", "Configuration JSON:  "+dbConfigJson);
                                DBJsonParser jsonParser = new DBJsonParser(dbProperty, dordatorLogger, 1, this);

                                // File.ReadAllText never returns null, so only an empty file skips
                                // parsing; that leaves dbConfig null while parseArgs still returns
                                // true.
                                if (dbConfigJson != null && dbConfigJson.Length > 0)
                                {
                                        dbConfig = jsonParser.monConfigJsonParser(dbConfigJson);
                                }
                        }
                        catch (FileNotFoundException)
                        {
                                // These failure paths print only to the console, while the
                                // argument-count check also writes to errorlog.txt.
                                Console.WriteLine("Error: The file '" + jsonFilePath + "' was not found.");
                                return false;
                        }
                        catch (UnauthorizedAccessException)
                        {
                                Console.WriteLine("Error: You do not have permission to access '" + jsonFilePath + "'.");
                                return false;
                        }
                        catch (Exception ex)
                        {
                                // Catches everything else, including exceptions thrown by the JSON
                                // parser, so a malformed config also ends the program through
                                // Main.
                                Console.WriteLine("An error occurred: " + ex.Message);
                                return false;
                        }

                        // These setters run after the JSON parse, so for any dbProperty field that
                        // both touch, the command-line value wins.
                        dbProperty.setHost(args[1]);
                        dbProperty.setPort(args[2]);
                        dbProperty.setUserName(args[3]);
                        dbProperty.setPassword(args[4]);
                        // bool.Parse accepts only "true" or "false" in any letter case, and
                        // long.Parse accepts only an integer. Both run outside the try, so bad
                        // text throws FormatException out of parseArgs and Main.
                        dbProperty.setIsRunAsAsync(bool.Parse(args[5]));
                        dbProperty.setInterval(long.Parse(args[6]));
                        // A new string array holds nulls, so the database list becomes one null
                        // entry.
                        string[] checkDB = new string[1];
                        dbProperty.setDatabaseList(checkDB.ToList());
                        return true;
                }

                /// <summary>
                /// Initializes the executor once, then repeats forever: connect, run the queries,
                /// write the rows, and sleep out what is left of the interval so that samples start
                /// about one interval apart.
                /// </summary>
                public void runOnce()
                {
                        DBQueryExecutor dbExecutor = new DBMonGenericExecutor();
                        dbExecutor.initialize(dbConfig, dbProperty);
                        while (true)
                        {
                                // The outer try keeps the loop alive if timing, logging or
                                // sleeping throws. The inner try covers only the database work, so
                                // a failed sample still reaches the sleep.
                                try
                                {
                                        // C# needs a definite value before the subtraction below,
                                        // and an assignment inside the try does not guarantee one.
                                        long startTime = -1;
                                        long runningTime, diffTime;
                                        try
                                        {
                                                startTime = DordatorUtils.getCurrentMilliSeconds();
                                                // A connection is created on every pass from the
                                                // same dbProperty.
                                                dbExecutor.createConnection(dbProperty);
                                                dbExecutor.setAndExecuteQuery();
                                                printData(dbExecutor);
                                        }
                                        catch(Exception ex)
                                        {
                                                DordatorLogger.ErrorLog("Program", "runOnce", "", "", "Caught error in RunOnce "+ex);
                                        }
                                        runningTime = DordatorUtils.getCurrentMilliSeconds();
                                        // Elapsed time covers connecting, querying and writing,
                                        // including any time spent before a caught exception.
                                        diffTime = runningTime - startTime;
                                        // When a sample overruns, the logged sleep value is
                                        // negative; interval 60000 with diffTime 61000 logs -1000.
                                        DordatorLogger.Log("Program", "runOnce", "", "", "Time taken in Sending Sample: " + diffTime + " Sleeping for interval: " + (int)(dbProperty.getInterval() - diffTime));
                                        // Worked example: interval 60000 and a 1500 ms sample give
                                        // Thread.Sleep(58500), and a sample of exactly 60000 gives
                                        // Sleep(0). The difference is cast to int, so the interval
                                        // must stay within int range in milliseconds.
                                        if (diffTime <= dbProperty.getInterval())
                                                Thread.Sleep((int)(dbProperty.getInterval() - diffTime));
                                        else
                                        {
                                                // An overrun starts the next sample at once; the
                                                // lost time is not made up later.
                                                DordatorLogger.Log("Program", "runOnce", "", "", "Time taken more than interval so skipping sleep: " + diffTime);
                                        }
                                }
                                catch(Exception ex)
                                {
                                        DordatorLogger.ErrorLog("Program", "runOnce", "", "", "Caught error in Outer RunOnce " + ex);
                                }
                        }
                }

                /// <summary>
                /// dbConfig must be non-null here. An empty config file leaves it null, and the
                /// resulting exception is caught and logged by runOnce's inner catch.
                /// </summary>
                public void printData(DBQueryExecutor dbExecutor)
                {
                        // With the default space separator, output comes from the keyed map and
                        // each line is written as "key|result". Any other separator writes the
                        // list entries in list order without a key. Both are emptied once written, so
                        // each sample prints only its own rows.
                        if (dbConfig.getDataSeperator().Equals(" "))
                        {
                                // The separator alone chooses the branch. This path leaves
                                // currVecList untouched, and the other path never reads the keyed
                                // map.
                                foreach (string key in dbExecutor.getCurrentVecMap().Keys)
                                {
                                        if (key != null)
                                                sendData(key + "|" + dbExecutor.getCurrentVecMap()[key].printResult() + "\n");
                                }
                                dbExecutor.getCurrentVecMap().Clear();
                        }
                        else
                        {
                                foreach (DBDataModel data in dbExecutor.currVecList)
                                {
                                        // A null entry becomes just "\n", because concatenating
                                        // null with a string yields that string.
                                        sendData(data?.printResult() + "\n");
                                }
                                dbExecutor.currVecList.Clear();
                        }
                }

                /// <summary>
                /// Single exit for sample output: every row goes to datalog.txt through
                /// DordatorLogger.printData.
                /// </summary>
                public void sendData(string data)
                {
                        // Rows already end in "\n" and WriteLine adds its own line end, so each
                        // row is followed by a blank line in datalog.txt.
                        DordatorLogger.printData(data);
                }
    
}

namespace DemoProg.code
{
    /// <summary>
    /// Static logger over three append-mode files in the working directory: general messages,
    /// sample rows and errors. The writers open at type initialization, so lines from earlier runs
    /// remain until a size limit triggers deletion.
    /// </summary>
    public class DordatorLogger
    {
        static string logFilePath = "log.txt";
        static string errorlogFilePath = "errorlog.txt";
        static string datalogFilePath = "datalog.txt";
        /// <summary>
        /// The relative paths resolve against the current directory at the moment the writers open.
        /// </summary>
        static StreamWriter logWriter = new StreamWriter(logFilePath, true);
        /// <summary>
        /// TextWriter.Synchronized makes each single WriteLine or Flush call thread-safe; a
        /// WriteLine followed by a Flush is still two separate calls.
        /// </summary>
        static TextWriter safeLogWriter = TextWriter.Synchronized(logWriter);
        static StreamWriter dataWriter = new StreamWriter(datalogFilePath, true);
        static TextWriter safeDataWriter = TextWriter.Synchronized(dataWriter);
        static StreamWriter errorWriter = new StreamWriter(errorlogFilePath, true);
        static TextWriter safeErrorWriter = TextWriter.Synchronized(errorWriter);

        /// <summary>
        /// Only msg reaches the file; className, methodName, monType and statsType are accepted but
        /// not written. Each line is local time as yyyy-MM-dd HH:mm:ss, then " - ", then the
        /// message.
        /// </summary>
        public static void Log(string className, string methodName, string monType, string statsType, string msg)
        {
            try
            {
                string logMsg = string.Format("{0:yyyy-MM-dd HH:mm:ss} - {1}", DateTime.Now, msg);

                FileInfo logFile = new FileInfo(logFilePath);
                // 100 * 1024 * 1024 is 104,857,600 bytes. The check runs before the write, so the
                // line that crosses the limit is still appended and the next call deletes the
                // file. Flushing every line keeps FileInfo.Length in step with what was written.
                if (logFile.Exists && logFile.Length > 100 * 1024 * 1024)  // 100 MB
                {
                    // Deletion discards the old content; no rolled copy is kept.
                    DeleteLogFile(logFile, 1);
                }

                safeLogWriter.WriteLine(logMsg);
                safeLogWriter.Flush();
            }
            catch (Exception ex)
            {
                // A logging failure goes to errorlog.txt instead of being thrown; if that write
                // also fails, the exception propagates to the caller.
                safeErrorWriter.WriteLine("Failed to log message: " + ex.Message);
                safeErrorWriter.Flush();
            }
        }

        /// <summary>
        /// Same format and rollover as Log, but for sample rows and with a lower limit of 10 * 1024
        /// * 1024 = 10,485,760 bytes.
        /// </summary>
        public static void printData(string data)
        {
            try
            {
                string logMsg = string.Format("{0:yyyy-MM-dd HH:mm:ss} - {1}", DateTime.Now, data);

                FileInfo logFile = new FileInfo(datalogFilePath);
                if (logFile.Exists && logFile.Length > 10 * 1024 * 1024)  // 10 MB
                {
                    DeleteLogFile(logFile, 2);
                }

                safeDataWriter.WriteLine(logMsg);
                safeDataWriter.Flush();
            }
            catch (Exception ex)
            {
                safeErrorWriter.WriteLine("Failed to log message: " + ex.Message);
                safeErrorWriter.Flush();
            }
        }

        /// <summary>
        /// Writes to errorlog.txt with the 100 MB limit. Its catch writes through the same error
        /// writer, so a failure there escapes to the caller.
        /// </summary>
        public static void ErrorLog(string className, string methodName, string monType, string statsType, string msg)
        {
            try
            {
                string logMsg = string.Format("{0:yyyy-MM-dd HH:mm:ss} - {1}", DateTime.Now, msg);

                FileInfo logFile = new FileInfo(errorlogFilePath);
                if (logFile.Exists && logFile.Length > 100 * 1024 * 1024)  // 100 MB
                {
                    DeleteLogFile(logFile, 3);
                }

                safeErrorWriter.WriteLine(logMsg);
                safeErrorWriter.Flush();
            }
            catch (Exception ex)
            {
                safeErrorWriter.WriteLine("Failed to log message: " + ex.Message);
                safeErrorWriter.Flush();
            }
        }

        /// <summary>
        /// filetype selects the file: 1 is log.txt, 2 is datalog.txt, and any other value is
        /// errorlog.txt. Close runs first so the open handle no longer blocks File.Delete. A new
        /// append-mode writer and synchronized wrapper then replace the static fields, and later
        /// calls pick up the new wrapper.
        /// </summary>
        private static void DeleteLogFile(FileInfo logFile, int filetype)
        {
            try
            {
                if (filetype == 1)
                {
                    logWriter.Close();
                    File.Delete(logFile.FullName);
                    logWriter = new StreamWriter(logFilePath, true);
                    safeLogWriter = TextWriter.Synchronized(logWriter);
                }  
                else if(filetype == 2)
                {
                    dataWriter.Close();
                    File.Delete(logFile.FullName);
                    dataWriter = new StreamWriter(datalogFilePath, true);
                    safeDataWriter = TextWriter.Synchronized(dataWriter);
                } else
                {
                    errorWriter.Close();
                    File.Delete(logFile.FullName);
                    errorWriter = new StreamWriter(errorlogFilePath, true);
                    safeErrorWriter = TextWriter.Synchronized(errorWriter);
                }
            }
            catch (Exception ex)
            {
                // Delete failures are logged and not rethrown, so the calling log method still
                // goes on to its own write.
                safeErrorWriter.WriteLine("Failed to delete log file: " + ex.Message);
                safeErrorWriter.Flush();
            }
        }
    }

    /// <summary>
    /// Time and password helpers; Locker serializes decrypt calls and nothing else.
    /// </summary>
    class DordatorUtils
    {
        static object Locker = new object();

        /// <summary>
        /// Milliseconds since the Unix epoch from the current UTC clock, truncated by the cast.
        /// runOnce uses only the difference between two readings.
        /// </summary>
        public static long getCurrentMilliSeconds()
        {
            // This value's Kind is Unspecified, but DateTime subtraction ignores Kind, so the
            // difference still counts from the epoch against UtcNow.
            var epochStart = new System.DateTime(1970, 1, 1);
            long milliSec = (long)(System.DateTime.UtcNow - epochStart).TotalMilliseconds;
            return milliSec;
        }

        /// <summary>
        /// Its UTF-8 bytes become the Triple DES key, so the encoded length must be a size
        /// TripleDES accepts (16 or 24 bytes); otherwise decrypt fails and returns null.
        /// </summary>
        protected internal static string passwordSecretKey = "REPLACE_WITH_24_BYTE_KEY";

        /// <summary>
        /// Turns Base64 Triple DES ciphertext (ECB mode, PKCS7 padding) back into a UTF-8 string.
        /// Any failure, such as bad Base64, a wrong key length or invalid padding, is logged and
        /// yields null, so callers must handle null.
        /// </summary>
        public static string decrypt(string cipherString)
        {
            lock (Locker)
            {
                DordatorLogger.Log("DordatorUtils", "decrypt", "", "", "Going to decrypt Password.");
                try
                {
                    System.Text.UTF8Encoding utf8encoder = new System.Text.UTF8Encoding();
                    System.Security.Cryptography.TripleDESCryptoServiceProvider cryptoProvider = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                    cryptoProvider.Key = utf8encoder.GetBytes(passwordSecretKey);
                    cryptoProvider.Mode = System.Security.Cryptography.CipherMode.ECB;
                    cryptoProvider.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    byte[] cipherBytes = Convert.FromBase64String(cipherString);
                    System.Security.Cryptography.ICryptoTransform cryptTransform = cryptoProvider.CreateDecryptor();
                    // TransformFinalBlock decrypts the whole buffer and strips the PKCS7 padding;
                    // ciphertext whose length is not a multiple of the 8-byte block fails here.
                    byte[] plaintext = cryptTransform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    DordatorLogger.Log("DordatorUtils", "decrypt", "", "", "Password decrypted successfully.");
                    return System.Text.Encoding.UTF8.GetString(plaintext);
                }
                catch (Exception ex)
                {
                    DordatorLogger.ErrorLog("DordatorUtils", "decrypt", "", "", "Exception occured while decrypting password. Exception = " + ex.Message);
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Mutable holder for parsed settings: connection configs keyed by int, queries, vector column
    /// indexes, separator and flags. Getters return the live lists, so changes made through them
    /// alter this configuration.
    /// </summary>
    public class DBConfiguration
    {
        /// <summary>
        /// The capacity of 1 is only a starting size; the map grows as entries are added.
        /// </summary>
        private Dictionary<int, DBConnectionConfig> connUrlMap = new Dictionary<int, DBConnectionConfig>(1);
        private List<int> vecColID = new List<int>();
        private List<DBQueryConfiguration> dbQueryConf = new List<DBQueryConfiguration>();
        // for checking if any repetation of servername is there
        private List<string> servernameList = new List<string>();
        private int queryExecIdx = 0;
        /// <summary>
        /// Defaults to a single space, and printData in Program takes its keyed-map path only while
        /// this equals " ".
        /// </summary>
        private string dataSeperator = " ";
        private bool createPrevMap = false;
        private int queryTimeoutIntervalDiff = 0;
        private int lockTimeoutIntervalDiff = 0;
        private string lockTimeout = null;
        private string nanValue = "";

        private bool cumulative = false;
        private List<int> keyColumn = new List<int>();
        private int validateColumn = -1;
        private bool fetchRowWiseData = false;
        private bool isFirstTime = true;
        private string compare = "";
        private bool executeMultipleQuery = false;
        private int nanValueCount;

        public void setNaNValue(string nanValue)
        {
            this.nanValue = nanValue;
        }

        public string getNaNValue()
        {
            return nanValue;
        }

        public List<string> getServernameList()
        {
            return servernameList;
        }

        /// <summary>
        /// Stores the name lowercased and trimmed, so " Srv1 " and "srv1" end up identical.
        /// Duplicates are still appended, and a null argument throws.
        /// </summary>
        public void setServernameList(string serMonType)
        {
            servernameList.Add(serMonType.ToLower().Trim());
        }

        public string getLockTimeout()
        {
            return lockTimeout;
        }

        public void setLockTimeout(string lockTimeout)
        {
            this.lockTimeout = lockTimeout;
        }

        public int getLockTimeoutIntervalDiff()
        {
            return lockTimeoutIntervalDiff;
        }

        public void setLockTimeoutIntervalDiff(int lockTimeoutIntervalDiff)
        {
            this.lockTimeoutIntervalDiff = lockTimeoutIntervalDiff;
        }

        public int getQueryTimeoutIntervalDiff()
        {
            return queryTimeoutIntervalDiff;
        }

        public void setQueryTimeoutIntervalDiff(int queryTimeoutIntervalDiff)
        {
            this.queryTimeoutIntervalDiff = queryTimeoutIntervalDiff;
        }

        public int getQueryExecIdx()
        {
            return queryExecIdx;
        }

        public void setQueryExecIdx(int queryExecIdx)
        {
            this.queryExecIdx = queryExecIdx;
        }

        public string getDataSeperator()
        {
            return dataSeperator;
        }

        public void setDataSeperator(string dataSeperator)
        {
            this.dataSeperator = dataSeperator;
        }

        public bool isCreatePrevMap()
        {
            return true;
        }

        public void setCreatePrevMap(bool createPrevMap)
        {
            this.createPrevMap = createPrevMap;
        }

        public void addVectorColID(int vectorColIDx)
        {
            vecColID.Add(vectorColIDx);
        }

        public List<int> getVectorColID()
        {
            return vecColID;
        }

        public void addQueryConfiguration(DBQueryConfiguration queryConfig)
        {
            dbQueryConf.Add(queryConfig);
        }

        public List<DBQueryConfiguration> getQueryConfiguration()
        {
            return dbQueryConf;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a key already present, so each key can be
        /// set only once.
        /// </summary>
        public void setConnUrlMap(int key, DBConnectionConfig connConfig)
        {
            connUrlMap.Add(key, connConfig);
        }

        /// <summary>
        /// Returns null for a key never set, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public DBConnectionConfig getConnUrlMap(int type)
        {
            DBConnectionConfig dBConnectionConfig = null;
            connUrlMap.TryGetValue(type, out dBConnectionConfig);
            return dBConnectionConfig;
        }

        public bool isCumulative()
        {
            return cumulative;
        }

        public void setCumulative(bool cumulative)
        {
            this.cumulative = cumulative;
        }

        public bool getExecuteMultipleQuery()
        {
            return executeMultipleQuery;
        }

        public void setExecuteMultipleQuery(bool executeMultipleQuery)
        {
            this.executeMultipleQuery = executeMultipleQuery;
        }

        public List<int> getKeyColumn()
        {
            return keyColumn;
        }

        /// <summary>
        /// Appends rather than replaces, so repeated calls build a list of key columns in call
        /// order.
        /// </summary>
        public void setKeyColumn(int keyColumn)
        {
            this.keyColumn.Add(keyColumn);
        }

        public int getValidateColumn()
        {
            return validateColumn;
        }

        public void setValidateColumn(int validateColumn)
        {
            this.validateColumn = validateColumn;
        }

        public bool isFetchRowWiseData()
        {
            return fetchRowWiseData;
        }

        public void setFetchRowWiseData(bool fetchRowWiseData)
        {
            this.fetchRowWiseData = fetchRowWiseData;
        }

        public string getCompare()
        {
            return compare;
        }

        public void setCompare(string compare)
        {
            this.compare = compare;
        }

        public bool getFirstTime()
        {
            return isFirstTime;
        }

        public void setFirstTime(bool isFirstTime)
        {
            this.isFirstTime = isFirstTime;
        }

        public int getNanValueCount()
        {
            return nanValueCount;
        }

        public void setNanValueCount(int nanValueCount)
        {
            this.nanValueCount = nanValueCount;
        }

        /// <summary>
        /// List and Dictionary do not override ToString, so the collections print as their type
        /// names, not their contents.
        /// </summary>
        public override string ToString()
        {
            return "DBConfiguration [connUrlMap=" + connUrlMap + ", vecColID=" + vecColID + ", queryConfig="
                    + dbQueryConf + ", servernameList=" + servernameList + ", queryExecIdx=" + queryExecIdx + ", dataSeperator=" + dataSeperator
                    + ", createPrevMap=" + createPrevMap + ", queryTimeoutIntervalDiff=" + queryTimeoutIntervalDiff
                    + ", lockTimeoutIntervalDiff=" + lockTimeoutIntervalDiff + ", lockTimeout=" + lockTimeout + ", cumulative=" + cumulative
                    + ", keyColumn=" + keyColumn + ", validateColumn=" + validateColumn + ", fetchRowWiseData=" + fetchRowWiseData + ", isFirstTime="
                    + isFirstTime + ", compare=" + compare + ", executeMultipleQuery=" + executeMultipleQuery + ", nanValueCount=" + nanValueCount + "]";
        }
    }

   public class DBConnectionConfig
    {
        private string connUrl = "";
        private string driver = "";

        public string getConnUrl()
        {
            return connUrl;
        }

        public void setConnUrl(string connUrl)
        {
            this.connUrl = connUrl;
        }

        public string getDriver()
        {
            return driver;
        }

        public void setDriver(string driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Named toString in lowercase, it does not override object.ToString, so concatenation and
        /// ToString() calls do not use this format.
        /// </summary>
        public string toString()
        {
            return "DBConnectionConfig [connUrl=" + connUrl + ", driver=" + driver + "]";
        }
    }

/// <summary>
/// Shared string constants plus four int values. Being static readonly rather than const, none of
/// them can serve as a switch case label.
/// </summary>
public class DBConstants
    {
        public static readonly String DB_CONFIGURATION_FILE = "DBConfiguration.json";
        public static readonly String CMD_EXECUTION_ERROR = "Error: Command execution error\n";
        public static readonly String POSTGRESQL = "POSTGRESQL";
        public static readonly String SERVERNAME_LIST = "SERVERNAME_LIST";

        public static readonly String CYRERA_CONNECTION_URL = "CYRERA_CONNECTION_URL";

        public static readonly String SERVERNAME = "servername";
        public static readonly String EXECUTION_STATS = "execution_stats";

        public static readonly string CONNECTION_URL = "CONNECTION_URL";
        public static readonly string DRIVER = "Driver";

        public static readonly string QUERYTIMEOUTINTERVALDIFF = "QueryTimeOutIntervalDiff";
        public static readonly string LOCKTIMEOUTINTERVALDIFF = "LockTimeOutIntervalDiff";
        public static readonly string LOCKTIMEOUTKEY = "LockTimeOutKey";

        public static readonly string STATSTYPE = "statsType";
        public static readonly string DATASEPERATOR = "DataSeperator";
        public static readonly string PREVMAP = "PrevMap";
        public static readonly string FIRST_TIME_QUERY = "FirstTimeQuery";

        public static readonly string VECTORCOLUMNID = "VectorColumnID";
        public static readonly string QUERIES = "Queries";
        public static readonly string QUERY = "Query";
        public static readonly string QUERYEXECINDEX = "QueryExecIndex";
        public static readonly string CUMULATIVE = "Cumulative";
        public static readonly string KEYCOLUMN = "KeyColumn";
        public static readonly string VALIDATE_COLUMN = "ValidateColumn";
        public static readonly string FETCH_ROW_WISE_DATA = "FetchRowWiseData";
        public static readonly string CONVERT_DIGEST = "ConvertDigest";
        public static readonly string DIGEST_LIST = "DigestList";
        public static readonly string DIGEST_REPLACE_PATTERN = "ReplacePattern";   

        public static readonly string DECODE_VAL = "Decode";
        public static readonly string SPACE = "space";
        public static readonly string NOSPACE = "nospace";
        public static readonly string HTML_DECODE = "HtmlDecode";
        public static readonly string MULTISPACE = "multispace";
        public static readonly string NEWLINE = "newline";
        public static readonly string CARRIAGE_RETURN = "carriagereturn";
        public static readonly string NEWLINE_CARRIAGE_RETURN = "newlinecarriagereturn";
        public static readonly string COMPARE = "Compare";

        public static readonly string NOT_EQUAL_TO = "not_equal_to";
        public static readonly string EQUAL = "equal";
        public static readonly string LESS_THAN = "less_than";
        public static readonly string LESS_THAN_EQUAL_TO = "less_than_equal_to";
        public static readonly string GREATER_THAN = "greater_than";
        public static readonly string GREATER_THAN_EQUAL_TO = "greater_than_equal_to";

        public static readonly string IS_FIRST_TIME = "IsFirstTime";
        public static readonly string EXECUTE_MULTIPLE_QUERY = "ExecuteMultipleQuery";
        public static readonly string MULTIPLE_QUERIES = "MultipleQueries";
        public static readonly string MAPPING_LIST = "MapplingList";
        public static readonly string SUM = "sum";
        public static readonly string SUB = "sub";
        public static readonly string MULTIPLY = "multiply";
        public static readonly string DIVIDE = "divide";

        // Query Parameters

        public static readonly string TIER = "${TIER}";
        public static readonly string SERVER = "${SERVER}";
        /// <summary>
        /// "$CURR_TIME" is a prefix of "$CURR_TIMESTAMP", and likewise for PREV, so any plain
        /// substring replacement must substitute the TIMESTAMP tokens first.
        /// </summary>
        public static readonly string CURR_TIMESTAMP_PARAMETER = "$CURR_TIMESTAMP";
        public static readonly string PREV_TIMESTAMP_PARAMETER = "$PREV_TIMESTAMP";
        public static readonly string CURR_TIME_PARAMETER = "$CURR_TIME";
        public static readonly string PREV_TIME_PARAMETER = "$PREV_TIME";
        public static readonly string TEST_RUN = "$TEST_RUN";
        public static readonly string ROWS_LIMIT = "@LIMIT";

        public static readonly int SUCCESS = 0;
        /// <summary>
        /// SUCCESS through QUERY_FAIL are the distinct values 0 to 3.
        /// </summary>
        public static readonly int FAIL = 1, NO_DATA = 2, QUERY_FAIL = 3;
        public static readonly string sampleDB = "dummy";


        public static readonly string MONITOR_INTERVAL = "MonitorInterval";
        public static readonly string NO_DATA_FOUND = "Data not found in this time...";
    }


     /// <summary>
     /// One result row: column values keyed by 1-based index, rendered into one separated line and
     /// filtered and scaled by the DBMetricInfo whose destination id matches each column.
     /// </summary>
     public class DBDataModel
    {
        private string statstype;
        private string montype;

        private String className = "DBDataModel";
        private String seperator = " ";
        private int debugLevel = 0;
        private DordatorLogger dordatorLogger = null;

        private List<DBMetricInfo> metricList = null;

        private Dictionary<int, String> dataMap = null;

        /// <summary>
        /// Keeps the separator and metric list that printResult uses; dataMap starts empty.
        /// </summary>
        public DBDataModel(string montype, string statstype, string seperator, DordatorLogger dordatorLogger, int debugLevel, List<DBMetricInfo> metricList)
        {
            this.statstype = statstype;
            this.seperator = seperator;
            this.dordatorLogger = dordatorLogger;
            this.metricList = metricList;
            this.montype = montype;
            this.debugLevel = debugLevel;
            this.dataMap = new Dictionary<int, String>();
        }

        public Dictionary<int, string> getDataMap()
        {
            return dataMap;
        }

        public long getDataMapSize()
        {
            return dataMap.Count;
        }

        /// <summary>
        /// TryGetValue overwrites the "" start value with null when index is missing, so an absent
        /// column returns null, not an empty string.
        /// </summary>
        public String getDataByIndex(int index)
        {
            try
            {
                string data = "";
                dataMap.TryGetValue(index, out data);
                return data;
            }
            catch (Exception ex)
            {
                DordatorLogger.ErrorLog(className, "getDataByIndex", montype, statstype, "Exception in getting data for statsType [" + statstype + "] at index [" + index + "] - " + ex);
                return null;
            }
        }

        /// <summary>
        /// Null or empty data is replaced by altVal before storing, and an existing entry at the
        /// same index is overwritten.
        /// </summary>
        public void setData(int index, string data, string altVal)
        {
            string methodName = "setData";
            try
            {
                if (data == null || data.Length <= 0)
                    data = altVal;
                dataMap[index] = data;
            }
            catch (Exception ex)
            {
                DordatorLogger.ErrorLog(className, methodName, montype, statstype, "Exception in setting data in map - " + ex + " ,Index -- " + index + " ,data -" + data);
            }
        }

        /// <summary>
        /// Walks indexes 1 to dataMap.Count in order, so keys must be exactly 1..Count. With keys
        /// {1, 2, 4}, dataMap[3] throws KeyNotFoundException and the catch returns "". With
        /// metricList null nothing is appended and the result is empty.
        /// </summary>
        public string printResult()
        {
            const string MethodName = "printResult";
            try
            {
                System.Text.StringBuilder dataBuff = new System.Text.StringBuilder();

                // iterating
                for (int i = 1; i <= dataMap.Count(); i++)
                {
                    string val = dataMap[i]?.Trim();

                    if (metricList != null)
                    {
                        foreach (DBMetricInfo metricInfo in metricList)
                        {
                            // A column is written only through the first matching metric with
                            // publish set. A matching metric with publish off does not stop the
                            // search, and a column with no such metric is left out of the line.
                            if (metricInfo.getDestID() == i)
                            {

                                if (metricInfo.getPublishMetric())
                                {
                                    if (metricInfo.getDivideBy() > 1 && !(val.Equals(metricInfo.getAlternateVal(), StringComparison.CurrentCultureIgnoreCase)) && val.Length > 0)
                                    {
                                        val = (Convert.ToDouble(val) / metricInfo.getDivideBy()).ToString();
                                    }

                                    if (metricInfo.getMultiplyBy() > 1 && !(val.Equals(metricInfo.getAlternateVal(), StringComparison.CurrentCultureIgnoreCase)) && val.Length > 0)
                                    {
                                        val = (Convert.ToDouble(val) * metricInfo.getMultiplyBy()).ToString();
                                    }
                                    // Every value is followed by the separator, including the last
                                    // one.
                                    dataBuff.Append(val).Append(seperator);
                                    break;
                                }
                            }
                        }
                    }
                }

                string resultVal = dataBuff.ToString();
                // Only a comma separator loses its trailing copy: "5" and "7" give "5,7" with a
                // comma but "5 7 " with a space. An empty buffer with a comma makes Substring
                // throw, and the catch returns "".
                if (seperator.Equals(","))
                    resultVal = resultVal.Substring(0, resultVal.Length - 1);

                return resultVal;
            }
            catch (Exception ex)
            {
                DordatorLogger.ErrorLog(className, MethodName, montype, statstype, "Exception  in generating output for statstype [" + statstype + "] - " + ex);
                return "";
            }
        }
    }

}
