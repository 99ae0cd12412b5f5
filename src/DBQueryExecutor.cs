/*
 * Runs monitoring queries against SQL Server and turns each result row into a DBDataModel, keyed
 * by a vector string or collected in a list. A concrete subclass implements setAndExecuteQuery.
 * After one of the initialize overloads stores the configuration, queryToExecute runs any
 * execute-once queries, which supply the server version, server name or database list, and then
 * picks the query whose version range fits the server. getParametrizedQuery turns time
 * placeholders into SQL parameters held in paramList, and executeQuery opens or reuses the one
 * shared connection and returns a reader. setDataInMap transforms each column of a row, and
 * addUpdateFetchedData stores the finished row with a sequence id.
 */
using System;
using System.Net.Security;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Security.Cryptography;

namespace DemoProg.code {
    /// <summary>
    /// Holds the per-monitor state that the helpers share: one connection, the current and previous
    /// row maps, the sequence-id map and the pending SQL parameters. Subclasses decide the order in
    /// which they call the protected helpers from setAndExecuteQuery.
    /// </summary>
    public abstract class DBQueryExecutor {
	
        private string className = "DBQueryExecutor";
        /// <summary>
        /// The logging calls in this class go through the static DordatorLogger methods, not
        /// through this field.
        /// </summary>
        protected DordatorLogger dordatorLogger = null;
        protected DBMonProperty dbProperty = null;
        protected DBConfiguration dbConfig = null;
        /// <summary>
        /// This single connection is shared by every query of this executor. createConnection
        /// creates it when needed and reuses it while its state is not Closed, and
        /// closeDBConnection sets it back to null.
        /// </summary>
        IDbConnection conn = null;
        protected bool isCreatePrevMap = false;
        /// <summary>
        /// Joins the vector column values in genVector; the long initialize overload replaces this
        /// default.
        /// </summary>
        protected string vectorSeperator = ">";
        /// <summary>
        /// Holds the same literal that fmtVersion returns on failure and that queryToExecute
        /// compares the server version against.
        /// </summary>
        protected string NaN = "-123456789";
        protected string realTimeQueryOutput = null;
        /// <summary>
        /// Index j of the version entry chosen by queryToExecute, or -1 while none has matched.
        /// Once it is set, later scans stop at that index without checking versions again.
        /// </summary>
        protected int queryExecuteIndex = -1;
        protected int deriveDataCount = 0;
        protected bool isRealTime = false;
        /// <summary>
        /// While true, queryToExecute prefers a version entry's first-time query, if one is
        /// present, over its regular query.
        /// </summary>
        protected bool isFirstTime = true;
        public string statsName = "";
        public string monType = "";
        protected int debugLevel = 0;
        /// <summary>
        /// Rows keyed by their vector string, used when the data separator is a single space.
        /// addUpdateFetchedData writes into this map but does not create it, so it must be assigned
        /// before rows are added.
        /// </summary>
        public Dictionary<string, DBDataModel> currVecMap = null;
        protected Dictionary<string, DBDataModel> prevVecMap = null;
        /// <summary>
        /// Rows in arrival order, used by addUpdateFetchedData when the data separator is anything
        /// other than a single space; it must already exist.
        /// </summary>
        public List<DBDataModel> currVecList = null;
        protected List<DBVersionInfo> versionInfoArr = null;
        protected List<DBMetricInfo> metricInfoArrList = null;
        private DBVersionInfo versionWiseQueryInfo = null;
        protected Program dBMonitors = null;
        /// <summary>
        /// Starts at -1 so that the first new vector receives sequence id 0.
        /// </summary>
        private long seqID = -1;
        private List<long> delSeqID = null;
        /// <summary>
        /// Maps each distinct vector to the sequence id it was first given; nothing in this class
        /// removes entries.
        /// </summary>
        private ConcurrentDictionary<string, long> seqnIDMap = new ConcurrentDictionary<string, long>();
        /// <summary>
        /// Maps a parameter name ("@" plus the placeholder) to its value, filled by
        /// getParametrizedQuery and bound by executeQuery. Dictionary.Add throws on a key already
        /// present, so this list must be cleared before the same placeholders are parametrized
        /// again.
        /// </summary>
        protected Dictionary<string, object> paramList = new Dictionary<string, object>();
        protected ConcurrentDictionary<string, Exception> dbWiseErrMsg = new ConcurrentDictionary<string, Exception>();
        // The async mode adds rows from one thread per database.
        private readonly object fetchedDataLock = new object();
        static string passwordSecretKey = "<PASSWORD_SECRET_KEY>";

        /// <summary>
        /// Each concrete executor implements its own query run here, built from the protected
        /// helpers below.
        /// </summary>
        public abstract bool setAndExecuteQuery();
        #region Lists getter methods
        /// <summary>
        /// Method to get SeqID Map for new vector
        /// </summary>
        /// <returns>seqnIDMap</returns>
        public ConcurrentDictionary<string, long> getSeqIDMap() {
            return seqnIDMap;
        }
        /// <summary>
        /// Method to set any configuration
        /// </summary>
        /// <param name="dbconfig">DBConfiguration object</param>
        /// <param name="dBMonProperty">DBMonProperty object</param>
        public void initialize(DBConfiguration dbconfig,DBMonProperty dBMonProperty) {
            // The log line is written before assignment, and this overload sets neither monType
            // nor statsName, so those fields keep their earlier values ("" by default).
            DordatorLogger.Log(className, "initialize", monType, statsName,"dbconfig." + dbconfig);
            dbConfig = dbconfig;
            dbProperty = dBMonProperty;
        }

        /// <summary>
        /// Method to get DelSeqID for deleting  vector
        /// </summary>
        /// <returns>delSeqID</returns>
        public List<long> getDelSeqID() {
            return delSeqID;
        }
        /// <summary>
        /// Method to update  SeqID Map for new vector
        /// </summary>
        /// <param name="keys">keys</param>

        protected void updateSeqIDMap(string keys) {

            long previousSeqID = -1;
            bool isRecordFound = seqnIDMap.TryGetValue(keys, out previousSeqID);
            // Only unseen keys take the next id; a key already present keeps its id and leaves the
            // counter unchanged. For example, "a>b" gets 0, "c>d" gets 1, and "a>b" seen again
            // changes nothing.
            if (!isRecordFound) {
                seqID++;
                seqnIDMap.TryAdd(keys, seqID);
            }
        }
        #endregion

        public string getRealTimeQueryOutput() {
            return realTimeQueryOutput;
        }

        public void setRealTimeQueryOutput(string realTimeQueryOutput) {
            this.realTimeQueryOutput = realTimeQueryOutput;
        }

        public void setPreviousVecMap(Dictionary<string, DBDataModel> prevVecMap) {

            this.prevVecMap = prevVecMap;
        }

        public Dictionary<string, DBDataModel> getCurrentVecMap() {
            return currVecMap;
        }

        public Dictionary<string, DBDataModel> getPreviousVecMap() {
            return prevVecMap;
        }

        /// <summary>
        /// statsName and monType are read from dbProperty here, so a null dbProperty throws a
        /// NullReferenceException.
        /// </summary>
        public void initialize(int debugLevel, DordatorLogger dordatorLogger, DBMonProperty dbProperty, bool isCreatePrevMap, DBConfiguration dbConfig, string vectorSeperator, bool isRealTime, Program dBMonitors) {
            this.dordatorLogger = dordatorLogger;
            this.dbProperty = dbProperty;
            this.isCreatePrevMap = isCreatePrevMap;
            this.dbConfig = dbConfig;
            this.vectorSeperator = vectorSeperator;
            this.isRealTime = isRealTime;
            this.dBMonitors = dBMonitors;
            this.statsName = dbProperty.getStatsType();
            this.monType = dbProperty.getMonType();
            this.debugLevel = debugLevel;
        }

        /// <summary>
        /// Method to fetch max limit of prev map(for pg_statements)
        /// </summary>
        public void fetchPrevMapLimit() {
            string methodName = "fetchPrevMapLimit";

            DordatorLogger.Log(className, methodName, monType, statsName,"Method called.");

            IDbCommand command = null; IDataReader reader = null;

            try {
                string query = null;
                // The stored query text is URL-decoded before it runs. With no query configured,
                // the method returns at once and MaxStatmts stays as it was.
                if (dbProperty.getQuery() != null && dbProperty.getQuery().Length > 0) {
                    query = HttpUtility.UrlDecode(dbProperty.getQuery());
                } else {
                    return;
                }

                bool isRecordFound = false;
                // Passing false binds no parameters and the null database name skips the
                // $(Instance) substitution. The command comes back through ref so that the finally
                // block can dispose it.
                reader = executeQuery(query, false, null, reader, ref command);
                if (reader != null) {
                    while (reader.Read()) {
                        isRecordFound = true;
                        // Only the second column (index 1) is read, as a string parsed to long.
                        // Each row overwrites the previous setting, so the last row with a
                        // non-null value wins.
                        if (!reader.IsDBNull(1)) {
                            long pgStatementMax = Convert.ToInt64(reader.GetString(1));
                            if (dbProperty.getPrevMapDataInc() > 0) {
                                // The increment is a percentage, and integer division truncates
                                // it. For example, a limit of 5000 with an increment of 20 gives
                                // 5000*20/100 = 1000, so 6000 is stored.
                                long tempStatMax = (pgStatementMax * dbProperty.getPrevMapDataInc()) / 100;
                                dbProperty.setMaxStatmts(pgStatementMax + tempStatMax);
                            } else {
                                dbProperty.setMaxStatmts(pgStatementMax);
                            }
                        }
                    }
                }
                // Both an empty result and any exception are only logged, and MaxStatmts keeps its
                // earlier value.
                if (!isRecordFound) {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Unable to get pg_statements max limit.");
                }
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception in getting pg_statements max limit - " + ex.Message);
            } finally {
                closeReader(reader);
                closeSqlCommand(command);
            }
            DordatorLogger.Log(className, methodName, monType, statsName,"dbProperty.getMaxStatmts - " + dbProperty.getMaxStatmts());
        }

        /// <summary>
        /// Method to format database version
        /// </summary>
        /// <param name="version">database version</param>
        /// <returns>Formated version</returns>
        protected long fmtVersion(string version) {
            string methodName = "fmtVersion";

            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called. Version - " + version);

            try {
                // Packs the version into one number: digits are kept, dots are dropped, scanning
                // stops at the first '-' or '/', and after the third dot just one more character
                // is kept.
                StringBuilder sBuilder = new StringBuilder();
                char[] charArray = version.ToCharArray();
                int dotCount = 0;
                for (int chrInd = 0; chrInd < charArray.Length; chrInd++) {
                    if (charArray[chrInd] == '-' || charArray[chrInd] == '/') {
                        break;
                    } else if (charArray[chrInd].Equals('.')) {                        
                        dotCount++;
                    } else {
                        sBuilder.Append(charArray[chrInd]);
                        // Traced with "10.2.5.1234": digits 1,0,2,5 are kept across three dots,
                        // then '1' is appended and the loop breaks, giving 10251. "13.0-beta"
                        // gives 130.
                        if (dotCount == 3) {
                            break;
                        }
                    }                    
                }
                
                return Convert.ToInt64(sBuilder.ToString());
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception - " + ex.Message);
            }

            // Reached when Convert fails on an empty digit string or on a letter, or when version
            // is null. queryToExecute skips its range checks when the server version equals this
            // value.
            return -123456789;
        }
        
        /// <summary>
        /// Method to get IDbConnection object to connect to database
        /// </summary>
        /// <param name="db"> Database type</param>
        /// <param name="url">Database url</param>
        /// <returns> Connection ojbect</returns> 
        IDbConnection getDataConnection(string db, string url) {
            string methodName = "getDataConnection";
            try {
                db = db.ToLower();
                    // Whatever db names, a SqlConnection is built from url with pooling turned
                    // off; db only appears in the error log.
                    return new SqlConnection(url + ";Pooling=False");
                } catch (Exception ex) {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in getting connection instance of database for " + db + ", url - " + url + ". Exception - " + ex.Message);
                    throw;
                }
        }

        /// <summary>
        /// Method to execute the query
        /// </summary>
        /// <param name="query">Query to be executed</param>
        /// <param name="setRunTimeVal">Flag to set the run time variable</param>
        /// <returns> IDataReader </returns>
        protected IDataReader executeQuery(string query, bool setRunTimeVal, string databaseName, IDataReader reader, ref IDbCommand command) {
            string methodName = "executeQuery";

            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called. StatsType - " + dbProperty.getStatsType());

            long startTime = DordatorUtils.getCurrentMilliSeconds();
            try {
                // Reuses the open shared connection or opens a new one. A connection failure is
                // rethrown and reaches the outer catch below.
                createConnection(dbProperty);
                if (databaseName != null) {
                    // Every "$(Instance)" in the text becomes the given database name, so one
                    // query template can run against each database in turn.
                    query = query.Replace("$(Instance)", databaseName);
                }
                DordatorLogger.Log(className, methodName, monType, statsName,"Query to be executed - " + query);
                command = new SqlCommand(query, (SqlConnection) conn);
                // Parameters are bound only when setRunTimeVal is true, and entries whose value is
                // null are skipped, so their placeholder in the SQL stays unbound.
                if (setRunTimeVal && paramList != null && paramList.Count > 0) {
                    foreach (string key in paramList.Keys) {
                        object value;
                        paramList.TryGetValue(key, out value);
                        if (value != null) {
                            IDbDataParameter param = command.CreateParameter();
                            param.ParameterName = key;
                            param.Value = value;
                            command.Parameters.Add(param);
                        }
                    }
                }

                // CommandTimeout is in seconds; the configured read timeout is cast to int.
                command.CommandTimeout = (int) dbProperty.getReadTimeout();
                try {
                    reader = command.ExecuteReader();
                    DordatorLogger.Log(className, methodName, monType, statsName,"Query executed successfully!!!, in time = " + (DordatorUtils.getCurrentMilliSeconds() - startTime));
                } catch (Exception ex) {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception while executing Query - " + ex.Message + ", in time = " + (DordatorUtils.getCurrentMilliSeconds() - startTime));
                    throw;
                }
                
                return reader;
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in executing Query - " + ex.Message + ", in time = " + (DordatorUtils.getCurrentMilliSeconds() - startTime));
                // The reader is passed by value, so closing it here does not affect the caller's
                // copy. The caller must close the returned reader and dispose the command it gets
                // back; a second Dispose does nothing.
                closeReader(reader);
                closeSqlCommand(command);
                throw;
            }
        }
        
        /// <summary>
        /// Method to get query to be executed
        /// </summary>
        /// <param name="queryConfig">Query configuration</param>
        /// <returns> Query to be executed</returns>
        protected string queryToExecute(List<DBQueryConfiguration> queryConfig, string query) {
            string methodName = "queryToExecute";

            DordatorLogger.Log(className, methodName, monType, statsName,"Method called." + queryConfig);
            try {
                // Every query configuration is scanned in turn. versionInfoArr, metricInfoArrList
                // and versionWiseQueryInfo are fields overwritten on each pass, so after the loop
                // they describe the last configuration, and the returned text is the query of that
                // last pass.
                for (int queryCount = 0; queryCount < queryConfig.Count; queryCount++) {
                    versionInfoArr = queryConfig[queryCount].getVersionWiseQueryInfo();
                    metricInfoArrList = queryConfig[queryCount].getMetricMetaDataList();
                    for (int j = 0; j < versionInfoArr.Count; j++) {
                        versionWiseQueryInfo = versionInfoArr[j];
                        // The first-time query is used only when it is non-empty and isFirstTime
                        // is still true; otherwise the entry's regular query is decoded.
                        if (versionWiseQueryInfo.getFirstTimeQuery() != null && versionWiseQueryInfo.getFirstTimeQuery().Length > 0 && isFirstTime) {
                            query = HttpUtility.UrlDecode(versionWiseQueryInfo.getFirstTimeQuery());
                        } else {
                            query = HttpUtility.UrlDecode(versionWiseQueryInfo.getQuery());
                        }
                        bool executeOnce = versionWiseQueryInfo.getExecuteOnce();
                        // Execute-once entries run right away and their flag is cleared, so later
                        // calls skip them. A failed run makes the whole method return null.
                        // Setting query to null keeps the text of that entry from reaching the
                        // steps below.
                        if (executeOnce) {
                            bool queryStatus = executeQueryOnce(query, metricInfoArrList, versionWiseQueryInfo.isDatabaseQuery());
                            versionWiseQueryInfo.setExecuteOnce(false);
                            if (!queryStatus) {
                                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Unable to get data for query - " + query);
                                return null;
                            }
                            query = null;
                        } else if (queryExecuteIndex == j && versionWiseQueryInfo.getExecuteEveryTime()) {
                            break;
                        } else if (versionWiseQueryInfo.getExecuteEveryTime()) {
                            // A server version of 0, which executeQueryOnce stores when the
                            // version column is empty, selects index 0 at the first every-time
                            // entry and skips all range checks.
                            if (dbProperty.getVersion() == 0) {
                                queryExecuteIndex = 0;
                                break;
                            }
                            // A version equal to fmtVersion's failure value skips both checks, so
                            // queryExecuteIndex keeps its earlier value.
                            if (dbProperty.getVersion() != -123456789) {
                                // A maximum that formats to 0 leaves the range open above, so only
                                // the minimum is checked. For example, a server at "13.0.0" (1300)
                                // with minimum "12.0.0" (1200) selects this entry.
                                if (fmtVersion(versionWiseQueryInfo.getMaxVer()) == 0) {
                                    if (dbProperty.getVersion() >= fmtVersion(versionWiseQueryInfo.getMinVer())) {
                                        queryExecuteIndex = j;
                                        break;
                                    }
                                } else if (dbProperty.getVersion() >= fmtVersion(versionWiseQueryInfo.getMinVer()) && dbProperty.getVersion() <= fmtVersion(versionWiseQueryInfo.getMaxVer())) {
                                    queryExecuteIndex = j;
                                    break;
                                }
                            }
                        }
                    }
                    DordatorLogger.Log(className, methodName, monType, statsName,"queryExecuteIndex - " + queryExecuteIndex + ", verionWiseQueryInfo.isExecuteEveryTime() - " + versionWiseQueryInfo.getExecuteEveryTime());
                    // Post-processing uses versionWiseQueryInfo, which is the entry where the scan
                    // stopped, or the last one scanned if none matched.
                    if (queryExecuteIndex != -1 && versionWiseQueryInfo.getExecuteEveryTime()) {
                        // On a cumulative monitor with no previous time yet, a query that needs
                        // the previous time cannot be formed, so DBConstants.SUCCESS is returned
                        // as text in place of a query.
                        if (dbConfig.isCumulative() && dbProperty.getPrevTime() <= 0 && (query.IndexOf(DBConstants.PREV_TIME_PARAMETER) > -1 || query.IndexOf(DBConstants.PREV_TIMESTAMP_PARAMETER) > -1)) {
                            return DBConstants.SUCCESS.ToString();
                        }

                        query = getParametrizedQuery(query);
                         if (versionWiseQueryInfo.getReplaceBy() != null && versionWiseQueryInfo.getReplaceBy().Length > 0) {
                            string replaceByStr = HttpUtility.UrlDecode(versionWiseQueryInfo.getReplaceBy());
                             // "IntervalInSec" is tested before "Interval" because "Interval" also
                             // matches inside "IntervalInSec". For example, with an interval of 60
                             // s, a delay of 5 and a query delay of 2, a cumulative monitor gets
                             // 53 and a non-cumulative one gets 55.
                             if (replaceByStr.IndexOf("IntervalInSec") > -1) {
                                 long intervalInSec = dbProperty.getIntervalInSec();
                                if (dbProperty.getDelayInterval() > 0) {
                                    if (dbConfig.isCumulative()) {
                                        intervalInSec = intervalInSec - dbProperty.getDelayInterval() - (dbProperty.getQueryDelayInSec());
                                    } else {
                                        intervalInSec = intervalInSec - dbProperty.getDelayInterval();
                                    }
                                }
                                 // Only the Interval branch below also fills @Threshold; this
                                 // branch replaces @IntervalInSec alone.
                                 query = query.Replace("@IntervalInSec", intervalInSec.ToString());
                            } else if (replaceByStr.IndexOf("Interval") > -1) {
                                 long interval = dbProperty.getInterval();
                                if (dbProperty.getDelayInterval() > 0) {
                                    if (dbConfig.isCumulative()) {
                                        // For example, 60000 - 5*1000 - 2000 ms of query delay =
                                        // 53000.
                                        interval = interval - (dbProperty.getDelayInterval() * 1000) - (dbProperty.getQueryDelayInMS());
                                    } else {
                                        // Here the interval is in milliseconds, so the delay,
                                        // which is in seconds, is multiplied by 1000, as in
                                        // 60000 - 5*1000 = 55000; the cumulative branch does the
                                        // same before it takes off the query delay.
                                        interval = interval - (dbProperty.getDelayInterval() * 1000);
                                    }
                                }
                                 query = query.Replace("@Interval", interval.ToString());
                                 query = query.Replace("@Threshold", dbProperty.getThreshold().ToString());
                             }
                        }
                    }
                }
                return query;
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception in query to execute - " + ex.Message);
                // Errors are logged and rethrown, so the caller sees the original exception.
                throw;
            }
        }

        /// <summary>
        /// Method to execute the queries which are to be executed only once from QC.
        /// </summary>
        /// <param name="queryToExec">Query to be executed</param>
        /// <param name="metricMetaData">Column metadata to be fetched</param>
        /// <returns>true, if data fetched,else false</returns>
        protected bool executeQueryOnce(string queryToExec, List<DBMetricInfo> metricMetaData, bool isDatabaseQuery) {
            string methodName = "executeQueryOnce";
            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called." + queryToExec);
            IDbCommand command = null;
            IDataReader reader = null;
            try {
                DordatorLogger.Log(className, methodName, monType, statsName,"Query to be executed - " + queryToExec);
                createConnection(dbProperty);
                int columnIndex = -1;
                // Execute-once queries run with no parameters and no $(Instance) substitution, on
                // the shared connection.
                command = new SqlCommand(queryToExec,(SqlConnection) conn);
                command.CommandTimeout = (int) dbProperty.getReadTimeout();
                try {
                    reader = command.ExecuteReader();
                    DordatorLogger.Log(className, methodName, monType, statsName,"Query executed successfully.");
                } catch (Exception ex) {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception in executing query - " + ex);
                    closeReader(reader);
                    closeSqlCommand(command);
                    throw;
                }
                bool isRecordFound = false;
                if (reader != null) {
                    int column = 1;
                    // In database mode, column 0 of every row holds a database name.
                    if (isDatabaseQuery) {                        
                        List<String> dbList = new List<String>();
                        List<String> dbListFromDB = new List<String>();
                        List<String> dbListFromProp = new List<String>();
                        while (reader.Read()) {                            
                            // With the database flag set, server names are lowercased here and
                            // configured names are lowercased for the comparison below, so
                            // matching ignores case while the configured spelling is kept. For
                            // example, configured ["Sales","hr"] against server rows "SALES" and
                            // "Ops" gives ["Sales"].
                            if (dbProperty.isDatabaseFlag()) {
                                dbListFromDB.Add(reader.GetString(0)?.ToLowerInvariant());
                            } else {
                                dbListFromDB.Add(reader.GetString(0));
                            }                            
                            isRecordFound = true;
                        }
                        // With no rows the configured database list is left unchanged and false is
                        // returned; the finally block still closes the reader.
                        if (!isRecordFound) {
                            return false;
                        }
                        if (dbProperty.isDatabaseFlag()) {
                            dbListFromProp = dbProperty.getDatabaseList();
                            foreach (String db in dbListFromProp) {
                                if (dbListFromDB.Contains(db.ToLower())) {
                                    dbList.Add(db);
                                } else {
                                    DordatorLogger.Log(className, methodName, monType, statsName,"Database - " + db + " not exist in DB for statsType " + dbProperty.getStatsType());
                                }
                            }

                            dbProperty.setDatabaseList(dbList);
                        } else {
                            // Without the flag, the server's list, in the order the server returns
                            // it, replaces the configured list.
                            if (dbListFromDB.Count > 0) {
                                dbProperty.setDatabaseList(dbListFromDB);
                            }
                        }
                        DordatorLogger.Log(className, methodName, monType, statsName,"List of database name fetched - " + dbProperty.getDatabaseList());
                        dbListFromProp = null;
                        dbList = null;
                        dbListFromDB = null;
                        return true;
                    } else {
                        // Only the first row is used, because of the break after the metric loop.
                        // The metric in the first position supplies the version and every later
                        // metric supplies a server name, each one overwriting the last.
                        while (reader.Read()) {
                            isRecordFound = true;
                            foreach (DBMetricInfo metricData in metricMetaData) {
                                DordatorLogger.Log(className, methodName, monType, statsName,"metricData$$$$$$ " + metricData);
                                columnIndex = metricData.getColumnID();
                                if (columnIndex != -1) {
                                    // column counts metrics, not columns, and it grows even for
                                    // metrics with column id -1, so a skipped first metric still
                                    // uses up the version position.
                                    if (column == 1) { //To get server version always from first column.
                                        String version = reader.GetString(columnIndex);
                                        if (metricData != null && version != null && version.Length > 0) {
                                            // Digest patterns are applied to the version text
                                            // before it is formatted. An empty or null version
                                            // becomes "0", which fmtVersion turns into 0.
                                            version = convertDigestOperation(metricData.getDigestArr(), version, metricData.getReplDigestChar());
                                        } else {
                                            version = "0";
                                        }
                                        long dbVersion = -1;
                                        if (version != null) {
                                            dbVersion = fmtVersion(version);
                                        }
                                        if (dbVersion != -1) {
                                            dbProperty.setVersion(dbVersion);
                                        }
                                    } else {
                                        // The server name passes through the metric's replace
                                        // rules and is stored together with that metric's
                                        // destination id.
                                        String dbServerName = reader.GetString(metricData.getColumnID());
                                        if (dbServerName != null) {
                                            dbServerName = replaceByOperation(metricData.getReplaceBy(), dbServerName);
                                            dbProperty.setServer(dbServerName);
                                            dbProperty.setServerDestinationId(metricData.getDestID());
                                        }
                                    }
                                }
                                column++;
                            }
                            break;
                        }
                    }
                }
                DordatorLogger.Log(className, methodName, monType, statsName,"Version = " + dbProperty.getVersion() + ", Server - " + dbProperty.getServer());
                if (!isRecordFound) {
                    return false;
                }
                return true;
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in getting server name - " + ex);
                throw;
            } finally {
                closeReader(reader);
                closeSqlCommand(command);
            }
        }
        
        /// <summary>
        /// Method to close reader
        /// </summary>
        /// <param name="reader">object of IDataReader</param>
        public void closeReader(IDataReader reader) {
            // A null reader is ignored. Only SqlException is caught, so any other exception from
            // Close reaches the caller. Setting the parameter to null does not change the caller's
            // variable.
            if (reader == null) {
                return;
            }

            try {
                reader.Close();
            } catch (SqlException e) {
                DordatorLogger.ErrorLog(className, "closeReader", monType, statsName,"Error in closing reader - " + e.Message);
            }
            reader = null;
        }

        /// <summary>
        /// Method to close SqlCommand
        /// </summary>
        /// <param name="command">IDbCommand Object</param>
        public void closeSqlCommand(IDbCommand command) {
            // Follows the same rules as closeReader: null is ignored, only SqlException is logged,
            // and the caller's reference is unchanged.
            if (command == null) {
                return;
            }
              
            try {
                command.Dispose();
            } catch (SqlException e) {
                DordatorLogger.ErrorLog(className, "closeSqlCommand", monType, statsName,"Error in closing SqlCommand - " + e.Message);
            }
            command = null;
        }

        /// <summary>
        /// Method to close  object of IDbConnection used in connection with database
        /// </summary>
        public void closeResource() {
            // Any exception from closing the connection is logged here and not passed on.
            string methodName = "closeResource";
            try {
                closeDBConnection();
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in closing resources - " + ex.Message);
            }
        }

        public void closeDBConnection() {
            string methodName = "closeDBConnection";
            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called. Going to close DB Conenction");
            // There is nothing to close when the connection is null or already Closed. After
            // Close, conn becomes null so that the next createConnection builds a new connection.
            if (conn == null || conn.State == ConnectionState.Closed) {
                return;
            }
            try {
                conn.Close();
            } catch (SqlException ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Unable to close the Connection - " + ex.Message);
            }
            conn = null;
        }

        /// <summary>
        /// This method is used to make a connection with the Database
        /// </summary>
        /// <param name="dbProperty">DBMon Property</param>
        /// <returns>true if connection has been established</returns>
        public bool createConnection(DBMonProperty dbProperty) {
            string methodName = "createConnection";
            
            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called.");
            long startTime = DordatorUtils.getCurrentMilliSeconds();
            try {
                // Any state other than Closed counts as usable, so the existing connection is
                // returned as is.
                if (conn != null && conn.State != ConnectionState.Closed) {
                    DordatorLogger.Log(className, methodName, monType, statsName,"Connection already established to Database Server ");
                    return true;
                }
                DordatorLogger.Log(className, methodName, monType, statsName,"Going to connect to " + dbProperty.getHost() + " Database Server");
                // Connects with an empty database name and a 30-second connect timeout.
                // MultipleActiveResultSets lets several readers be open at once on this one shared
                // connection.
                String urlString = "Server =" + dbProperty.getHost()+ "," + dbProperty.getPort() + "; Database = ''; Connect Timeout = 30; Initial Catalog = ''; User Id =" + dbProperty.getUserName() + "; Password =" + dbProperty.getPassword() + "; MultipleActiveResultSets = True";
                if (!dbProperty.getUserName().Equals("") && !dbProperty.getPassword().Equals(""))
                {
                    // Decryption happens only when both the user name and the password are
                    // non-empty. The stored password in the string is then swapped for the
                    // decrypted one.
                    String password = dbProperty.getIsPasswordEncrypted() ? DordatorUtils.decrypt(dbProperty.getPassword()) : dbProperty.getPassword();
                    urlString = urlString.Replace("; Password =" + dbProperty.getPassword() + ";", "; Password =" + password + ";");
                }
                // The "; Password =value;" part is masked in the log, whatever the value.
                DordatorLogger.Log(className, methodName, monType, statsName,"Connection URL - " + Regex.Replace(urlString, "; Password =[^;]*;", "; Password =****;"));
                // With pooling off, Close ends the server session instead of returning the
                // connection to a pool.
                conn = new SqlConnection(urlString + ";Pooling=False");
                conn.Open();

                DordatorLogger.Log(className, methodName, monType, statsName,"Connection established with host = " + dbProperty.getHost() + ", in time = " + (DordatorUtils.getCurrentMilliSeconds() - startTime));
                return true;
            } catch (Exception ex) {
                // Only the stack trace is logged before the exception is rethrown to the caller.
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Unable to create Connection for mon type [" + dbProperty.getMonType() + "] - " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Method to Create Digest of query
        /// </summary>
        /// <param name="pattern"> Patter to check in query</param>
        /// <param name="inputString">Analyzed Query</param>
        /// <returns>String Converted Query</returns>
        protected string createDigestStr(string pattern, string replaceWith, string inputString) {
            string methodName = "createDigestStr";
            try {
                // The pattern is URL-decoded and then applied as a regular expression to every
                // match. For example, "%5Cd%2B" becomes \d+, which with "?" turns "id=42" into
                // "id=?". An invalid pattern leaves the input unchanged.
                pattern = HttpUtility.UrlDecode(pattern);
                return Regex.Replace(inputString, pattern, replaceWith);
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in creating digest [Pattern - " + pattern + ", replace with - " + replaceWith + ", Data - " + inputString + "]" + ex.ToString());
                return inputString;
            }
        }
       
        /// <summary>
        /// Method to consume the column value
        /// </summary>
        /// <param name="metricInfo">DBMetricInfo object</param>
        /// <param name="value">Column value</param>
        /// <returns>String with consumed value</returns>
        protected string operationsInValue(DBMetricInfo metricInfo, string value) {
            // The steps run in a fixed order: trim, URL-decode, HTML-decode, replace rules,
            // mapping, digest, truncation, query-plan mask, URL-encode, hash code, MD5 and prefix.
            // So truncation comes before encoding and the prefix is never hashed. A null value
            // throws at Trim, and the catch returns null.
            try {
                value = value.Trim();
                if (metricInfo.getDecode()) {
                    value = HttpUtility.UrlDecode(value);
                }
                
                if (metricInfo.getHtmlDecode()) {
                    value = HttpUtility.HtmlDecode(value);
                }

                value = replaceByOperation(metricInfo.getReplaceBy(), value);

                value = mappingMapOperation(metricInfo.getMappingMap(), value, metricInfo.getAlternateVal());

                if (metricInfo.isConvertDigest()) {
                    value = convertDigestOperation(metricInfo.getDigestArr(), value, metricInfo.getReplDigestChar());
                }
                
                // A positive data size from dbProperty permanently overwrites the shared metric's
                // max size. For example, with a max of 100, a 150-character value becomes its
                // first 100 characters plus "....Partial Data".
                if (metricInfo.getMaxSize() > 0) {
                    if (dbProperty.getDataSize() > 0) {
                        metricInfo.setMaxSize(dbProperty.getDataSize());
                    }

                    if (value.Length > metricInfo.getMaxSize()) {
                        value = value.Substring(0, metricInfo.getMaxSize()) + "....Partial Data";
                    }
                }

                // The queryPlan column, matched without regard to case, is replaced by "-" when
                // query plans are disabled; this comes after truncation.
                if (metricInfo.getDescription().Equals("queryPlan", StringComparison.CurrentCultureIgnoreCase) && !dbProperty.getQueryPlanEnable()) {
                    value = "-";
                }

                if (metricInfo.isEncode()) {
                    value = HttpUtility.UrlEncode(value);
                }

                if (metricInfo.isConvertToHashCode()) {
                    value = convertToHashCodeOperation(value);
                }

                if (metricInfo.isConvertToMD5()) {
                    value = convertToMd5Operation(value);
                }

                if (metricInfo.getPrefixAppend() != null && metricInfo.getPrefixAppend().Length > 0) {
                    value = metricInfo.getPrefixAppend() + value;
                }
                return value;
            }
            catch (Exception ex) {
                DordatorLogger.ErrorLog(className, "operationsInValue", monType, statsName,"Exception occured while perform operation for column - " + metricInfo.getDescription() + ", value - " + value + ex.ToString());
                return null;
            }
        }

        protected string convertToHashCodeOperation(string value) {
            // Spaces, line feeds and carriage returns are removed before hashing, so two texts
            // that differ only in those characters get the same hash. The result is
            // String.GetHashCode written as decimal text and may be negative; for example, "SELECT
            // 1" is hashed as "SELECT1".
            value = value.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\r\n", "").Trim();
            value = value.GetHashCode().ToString();
            return value;
        }

        protected string convertToMd5Operation(string value) {
            // Strips whitespace the same way as the hash-code operation, hashes the UTF-8 bytes
            // with MD5 and writes the 16-byte digest as 32 uppercase hex characters.
            value = value.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\r\n", "").Trim();
            byte[] data;
            using (MD5 md5 = new MD5CryptoServiceProvider())
                data = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
                builder.Append(data[i].ToString("x2"));
            value = builder.ToString().ToUpper();
            return value;
        }

        protected string operationsInValue(DBMetricInfo metricInfo, DBDataModel dataModel, string value) {
            try {
                // The incoming value is replaced by another column already stored in dataModel,
                // which is decoded, lowercased, passed through the replace rules, trimmed,
                // digested and then hashed. Its source must therefore be set earlier in the metric
                // list.
                if (metricInfo.isConvertToHashCode()) {
                    value = dataModel.getDataByIndex(metricInfo.getHashCodeIndex());
                    if (value != null && value.Length > 0) {
                        if (metricInfo.getDecode()) {
                            value = HttpUtility.UrlDecode(value);
                        }

                        if (metricInfo.getHtmlDecode()) {
                            value = HttpUtility.HtmlDecode(value);
                        }

                        value = value.ToLower();

                        value = replaceByOperation(metricInfo.getReplaceBy(), value);

                        value = value.Trim();
                        if (metricInfo.isConvertDigest()) {
                            value = convertDigestOperation(metricInfo.getDigestArr(), value, metricInfo.getReplDigestChar());
                        }

                        value = value.GetHashCode().ToString();
                    }
                }

                // When both hash code and MD5 are enabled, this block reads its own source column
                // and overwrites the hash result.
                if (metricInfo.isConvertToMD5()) {
                    value = dataModel.getDataByIndex(metricInfo.getConvertToMD5Id());
                    if (value != null && value.Length > 0) {
                        if (metricInfo.getDecode()) {
                            value = HttpUtility.UrlDecode(value);
                        }

                        if (metricInfo.getHtmlDecode()) {
                            value = HttpUtility.HtmlDecode(value);
                        }

                        value = value.ToLower();

                        value = replaceByOperation(metricInfo.getReplaceBy(), value);

                        value = value.Trim();
                        if (metricInfo.isConvertDigest()) {
                            value = convertDigestOperation(metricInfo.getDigestArr(), value, metricInfo.getReplDigestChar());
                        }

                        value = convertToMd5Operation(value);
                    }
                }

                // The server-name column takes the configured or built name from
                // settingServerName, whatever value came in.
                if (metricInfo.getDescription().Equals(DBConstants.SERVERNAME, StringComparison.CurrentCultureIgnoreCase)) {
                    value = settingServerName(dbProperty, value);
                }

                // Unlike the server-name check, this description match is case-sensitive. The
                // column receives the monitor interval.
                if (metricInfo.getDescription().Equals(DBConstants.MONITOR_INTERVAL)) {
                    value = dbProperty.getInterval().ToString();
                }

                value = replaceByOperation(metricInfo.getReplaceBy(), value);

                value = mappingMapOperation(metricInfo.getMappingMap(), value, metricInfo.getAlternateVal());

                // The prefix is skipped when the value equals the alternate value, so placeholder
                // values stay unprefixed.
                if (value != null && !value.Equals(metricInfo.getAlternateVal()) && metricInfo.getPrefixAppend() != null && metricInfo.getPrefixAppend().Length > 0) {
                    value = metricInfo.getPrefixAppend() + value;
                }

                if (metricInfo.getMaxSize() > 0) {
                    if (dbProperty.getDataSize() > 0) {
                        metricInfo.setMaxSize(dbProperty.getDataSize());
                    }

                    // A null value reaching this point throws, and the catch returns null.
                    if (value.Length > metricInfo.getMaxSize()) {
                        value = value.Substring(0, metricInfo.getMaxSize()) + "....Partial Data";
                    }
                }
            }catch (Exception ex) {
                DordatorLogger.Log(className, "operationsInValue", monType, statsName,"Exception occured while perform operation for column - " + metricInfo.getDescription() + ", value - " + value + ex.ToString());
                return null;
            }
            return value;
        }

        protected string getParametrizedQuery(string query) {
            string methodName = "getParametrizedQuery";
            try {
                //Setting values in Index for vector parameter
                int index = 1;
                long timestamp = 0;
                // Each placeholder is rewritten to "@" plus its name, and its value goes into
                // paramList; executeQuery binds them only when it is called with setRunTimeVal
                // true. For example, a current time of 100000, an epoch difference of 10 and a
                // delay of 5 give 100000 - 10000 - 5000 = 85000.
                if (query.IndexOf(DBConstants.CURR_TIMESTAMP_PARAMETER) > -1) { // For parameterized timestamps
                    // Each timestamp is the stored time minus the epoch offset and the delay, both
                    // in seconds and so multiplied by 1000. The previous-time values also subtract
                    // the query delay, which widens the window backwards.
                    timestamp = dbProperty.getCurrTime() - (dbProperty.getQualatraEpocDiff() * 1000) - (dbProperty.getDelayInterval() * 1000);
                    paramList.Add("@" + DBConstants.CURR_TIMESTAMP_PARAMETER, timestamp);
                    query = query.Replace(DBConstants.CURR_TIMESTAMP_PARAMETER, "@" + DBConstants.CURR_TIMESTAMP_PARAMETER);
                    DordatorLogger.Log(className, methodName, monType, statsName,"Setting current timestamp parameter at index = " + index + ", Start TimeStamp for query = " + timestamp + ", Epoch time = " + (dbProperty.getQualatraEpocDiff() * 1000) + ", Current Time = " + dbProperty.getCurrTime() + ", Delay interval = " + dbProperty.getDelayInterval());
                }
                if (query.IndexOf(DBConstants.PREV_TIMESTAMP_PARAMETER) > -1) {
                    // For example, a previous time of 40000 with the same offsets and a query
                    // delay of 2000 gives 40000 - 10000 - 5000 - 2000 = 23000.
                    timestamp = dbProperty.getPrevTime() - (dbProperty.getQualatraEpocDiff() * 1000) - (dbProperty.getDelayInterval() * 1000) - dbProperty.getQueryDelayInMS();
                    paramList.Add("@" + DBConstants.PREV_TIMESTAMP_PARAMETER, timestamp);
                    query = query.Replace(DBConstants.PREV_TIMESTAMP_PARAMETER, "@" + DBConstants.PREV_TIMESTAMP_PARAMETER);
                    DordatorLogger.Log(className, methodName, monType, statsName,"Setting prev timestamp parameter at index = " + index + ", End Timestamp = " + timestamp + ", Epoch time = " + (dbProperty.getQualatraEpocDiff() * 1000) + ", Previous Time = " + dbProperty.getPrevTime() + ", Delay interval = " + dbProperty.getDelayInterval());
                }
                // The word boundary keeps $CURR_TIME and $PREV_TIME from matching inside the
                // timestamp placeholders filled in above.
                if (Regex.IsMatch(query, Regex.Escape(DBConstants.CURR_TIME_PARAMETER) + @"\b")) { // For parameterized time
                    timestamp = dbProperty.getCurrTime() - (dbProperty.getQualatraEpocDiff() * 1000) - (dbProperty.getDelayInterval() * 1000);
                    // TimeSpan reads the number as 100-nanosecond ticks; the result only appears
                    // in the log line.
                    TimeSpan ts = new TimeSpan(timestamp);
                    paramList.Add("@" + DBConstants.CURR_TIME_PARAMETER, timestamp);
                    // Each whole-word match gets "@" in front, which matches the name stored in
                    // paramList.
                    query = Regex.Replace(query, Regex.Escape(DBConstants.CURR_TIME_PARAMETER) + @"\b", m => "@" + m.Value);
                    DordatorLogger.Log(className, methodName, monType, statsName,"Setting current time parameter at index = " + index + ", Start Time  for query = " + timestamp + ", Epoch time = " + (dbProperty.getQualatraEpocDiff() * 1000) + ", Current Time = " + dbProperty.getCurrTime() + ", TimeStamp = " + ts + ", Delay interval = " + dbProperty.getDelayInterval());
                }
                if (Regex.IsMatch(query, Regex.Escape(DBConstants.PREV_TIME_PARAMETER) + @"\b")) {
                    timestamp = dbProperty.getPrevTime() - (dbProperty.getQualatraEpocDiff() * 1000) - (dbProperty.getDelayInterval() * 1000) - dbProperty.getQueryDelayInMS();
                    TimeSpan ts = new TimeSpan(timestamp);
                    paramList.Add("@" + DBConstants.PREV_TIME_PARAMETER, timestamp);
                    query = Regex.Replace(query, Regex.Escape(DBConstants.PREV_TIME_PARAMETER) + @"\b", m => "@" + m.Value);
                    DordatorLogger.Log(className, methodName, monType, statsName,"Setting prev time parameter at index = " + index + ", Prev Time  for query = " + timestamp + ", Epoch time = " + (dbProperty.getQualatraEpocDiff() * 1000) + ", Prev Time = " + dbProperty.getPrevTime() + ", TimeStamp = " + ts + ", Delay interval = " + dbProperty.getDelayInterval());
                }
            }catch (Exception ex) {
                // An exception, such as Add on a key already present, is only logged, and the
                // query is returned as rewritten up to that point.
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Exception while parameterized the query." + ex.ToString());
            }
            return query;
        }
        
        protected string replaceByOperation(List<String> arrReplaceBy, string value) {
            if (arrReplaceBy != null && arrReplaceBy.Count > 0) {
                string[] arrelementReplace = arrReplaceBy.ToArray();
                for (int rep = 0; rep < arrelementReplace.Length; rep++) {
                    // Each rule is URL-decoded and split on ':' into text to find and its
                    // replacement. Rules apply in list order and parts after the second are
                    // ignored. A rule without ':' has no second part, and indexing it throws to
                    // the caller.
                    string[] replaceString = HttpUtility.UrlDecode(arrelementReplace[rep]).Split(':');
                    if (replaceString[0].Equals(DBConstants.SPACE, StringComparison.CurrentCultureIgnoreCase) && replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = value.Replace(" ", "");
                    } else if (replaceString[0].Equals(DBConstants.MULTISPACE, StringComparison.CurrentCultureIgnoreCase) && replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = Regex.Replace(value, @"\s+", "");
                    } else if (replaceString[0].Equals(DBConstants.NEWLINE, StringComparison.CurrentCultureIgnoreCase) && replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = value.Replace("\n", "");
                    } else if (replaceString[0].Equals(DBConstants.CARRIAGE_RETURN, StringComparison.CurrentCultureIgnoreCase) && replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = value.Replace("\r", "");
                    } else if (replaceString[0].Equals(DBConstants.NEWLINE_CARRIAGE_RETURN, StringComparison.CurrentCultureIgnoreCase) && replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = value.Replace("\r\n", "");
                    } else if (replaceString[1].Equals(DBConstants.NOSPACE, StringComparison.CurrentCultureIgnoreCase)) {
                        value = value.Replace(replaceString[0], "");
                    } else {
                        value = value.Replace(replaceString[0], replaceString[1]);
                    }
                }
            }
            return value;
        }

        protected string mappingMapOperation(Dictionary<String, String> mappingMap, string value, string alternateValue) {
            // Mapping applies only when the map has more than one entry. For example, with
            // {"1":"Up","0":"Down"}, "1" becomes "Up", while "2", an empty value or a key mapped
            // to an empty value becomes the alternate value.
            if (mappingMap != null && mappingMap.Count > 1) {
                string keyValue;
                if (value != null && value.Length > 0 && mappingMap.TryGetValue(value, out keyValue)) {
                    if (keyValue != null && keyValue.Length > 0) {
                        value = keyValue;
                    } else {
                        value = alternateValue;
                    }
                } else {
                    value = alternateValue;
                }
            }
            return value;
        }

        protected string convertDigestOperation(List<String> patternList, string value, string replDigestChar) {
            // Patterns apply one after another, each working on the previous output. A null
            // replacement character turns digesting off.
            if (patternList != null && patternList.Count > 0 && replDigestChar != null) {
                foreach (String pattern in patternList)
                    value = createDigestStr(pattern, replDigestChar, value);
            }
            return value;
        }

        protected string settingServerName(DBMonProperty dbProperty, string value) {
            try {
                // A configured server name wins unless it is empty or equals the SERVER constant
                // (ignoring case). Otherwise the name is built from the vector prefix with spaces
                // turned into underscores; for example, prefix "My DB", host h1, port 1433 and
                // format vectorPrefixHostPort give "My_DB(h1_1433)".
                if (dbProperty.getServer() != null && !dbProperty.getServer().Equals(DBConstants.SERVER, StringComparison.CurrentCultureIgnoreCase) && dbProperty.getServer().Length > 0) {
                    value = dbProperty.getServer();
                } else {
                    if (dbProperty.getServerNameFormat().Equals("vectorPrefixHost", StringComparison.CurrentCultureIgnoreCase)) {
                        value = dbProperty.getVectorPrefix().Replace(" ", "_") + "(" + dbProperty.getHost() + ")";
                    } else if (dbProperty.getServerNameFormat().Equals("vectorPrefixHostPort", StringComparison.CurrentCultureIgnoreCase)) {
                        value = dbProperty.getVectorPrefix().Replace(" ", "_") + "(" + dbProperty.getHost() + "_" + dbProperty.getPort() + ")";
                    } else {
                        value = dbProperty.getVectorPrefix().Replace(" ", "_");
                    }
                }
                return value;
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, "settingServerName", monType, statsName,"Exception in setting ServerName" + ex.ToString());
                return null;
            }
        }

        protected string genVector(DBDataModel dataModel) {
            string methodName = "genVector";
            String SERVER_VECTOR = "";

            try {
                List<int> vectorColumnID = dbConfig.getVectorColID();

                // A configured tier server starts the vector, and each vector column is appended
                // after it.
                if (dbProperty.getTierServer() != null && dbProperty.getTierServer().Length > 0) {
                    SERVER_VECTOR = dbProperty.getTierServer();
                }

                // Null column values are skipped. Others have spaces turned into underscores and
                // the separator appended; for example, "db one" and "x" give "db_one>x>".
                foreach (int colID in vectorColumnID) {
                    String colData = dataModel.getDataByIndex(colID);
                    if (colData != null) {
                        colData = colData.Replace(" ", "_");
                        SERVER_VECTOR += colData + vectorSeperator;
                    }
                }
                // The trailing separator is cut off ("db_one>x"). If no separator was appended,
                // LastIndexOf returns -1, Substring throws and the catch returns "".
                SERVER_VECTOR = SERVER_VECTOR.Substring(0, SERVER_VECTOR.LastIndexOf(vectorSeperator));
            } catch (Exception ex) {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in forming vector - " + ex.ToString());
                return "";
            }
            return SERVER_VECTOR;
        }

        protected DBDataModel setDataInMap(List<DBMetricInfo> metricList, IDataReader reader, DBDataModel dataModel, Dictionary<string, string> valueMap) {
            string methodName = "setDataInMap";
            DordatorLogger.Log(className, methodName, monType, statsName,"Method Called.");
            // Each metric reads its value from one of three sources: valueMap by column key, the
            // reader by column id, or values already stored in dataModel. Derived metrics depend
            // on earlier metrics, so list order matters.
            foreach (DBMetricInfo metricInfo in metricList) {
                string alternateVal = metricInfo.getAlternateVal();
                String value = null;
                try {
                    if (metricInfo.getColKey() != null && metricInfo.getColKey().Length > 0) {
                        if (valueMap != null && valueMap.TryGetValue(metricInfo.getColKey().Trim(), out value)) {
                            List<String> skipValues = metricInfo.getSkipVal();
                            // Skip values are compared without regard to case and are replaced by
                            // the alternate value before mapping.
                            if (value != null && skipValues != null && skipValues.Count > 0) {
                                foreach (String skipVal in skipValues) {
                                    if (skipVal.Equals(value, StringComparison.CurrentCultureIgnoreCase)) {
                                        value = alternateVal;
                                        break;
                                    }
                                }
                            }
                            value = mappingMapOperation(metricInfo.getMappingMap(), value, alternateVal);
                        }
                        else {
                            value = alternateVal;
                        }
                    } else if (metricInfo.getColumnID() != -1) {
                        // A SQL NULL comes back as DBNull.Value, whose ToString is empty, so it
                        // goes through operationsInValue as "" instead of taking the alternate
                        // value.
                        value = reader.GetValue(metricInfo.getColumnID())?.ToString();
                        if (value == null) {
                            value = alternateVal;
                        } else {
                            value = operationsInValue(metricInfo, value);
                        }
                    } else {
                        value = operationsInValue(metricInfo, dataModel, value);
                    }
                    dataModel.setData(metricInfo.getDestID(), value, alternateVal);
                } catch (Exception ex) {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName,"Error in parsing data for - " + metricInfo.getDescription() + " & value - " + value + ex.ToString());
                    // On any error the destination still gets an entry, a null value with the
                    // alternate value, so one bad column does not drop the row.
                    dataModel.setData(metricInfo.getDestID(), null, alternateVal);
                }
            }
            return dataModel;
        }

        protected void addUpdateFetchedData(DBDataModel dataModel) {
            // With a separator other than a single space, rows are only appended to the list and
            // get no vector or sequence id.
            if (!dbConfig.getDataSeperator().Equals(" ")) {
                lock (fetchedDataLock) currVecList.Add(dataModel);
            } else {
                try {
                    string vector = genVector(dataModel);
                    if (vector != null && vector.Length > 0) {
                        // A later row with the same vector replaces the earlier one. A row whose
                        // vector comes out empty is not stored.
                        lock (fetchedDataLock) currVecMap[vector] = dataModel;
                        updateSeqIDMap(vector);
                    }
                } catch (Exception e) {
                    DordatorLogger.ErrorLog(className, "addUpdateFetchedData", monType, statsName,"Error in forming vector - " + e.Message);
                    throw;
				}
			}
        }
	}
}
