/*
 * Runs the configured query against each database in the property list and turns the result sets
 * into DBDataModel objects passed to addUpdateFetchedData. Databases run either one after another
 * or as parallel tasks. setAndExecuteQuery is the entry point: it prepares the result container,
 * picks the query, then takes the async or sync path. Each database goes through
 * executeQueryAndParseData, which records its own failure in the shared dbWiseErrMsg map instead
 * of throwing, so one bad database does not stop the rest. Once all have run, DbWiseEventCapture
 * either rethrows when every database failed or logs the partial failures.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DemoProg.code
{
    internal class DBMonGenericExecutor : DBQueryExecutor
    {
        private readonly String className = "DBMonGenericExecutor";
        /// <summary>
        /// Null until queryToExecute supplies a value. It stays set between calls and is the query
        /// every database in the list is run with.
        /// </summary>
        private String query = null;

        override
        public bool setAndExecuteQuery()
        {
            String methodName = "setAndExecuteQuery";
            DordatorLogger.Log(className, methodName, monType, statsName, "Method Called.");

            try
            {
                // if data is not separated by a blank, create current vector list
                if (!dbConfig.getDataSeperator().Equals(" "))
                {
                    // The separator decides which container holds the results: a list for any
                    // separator other than a blank, a keyed map for a blank. Each is created only
                    // once and then reused on later runs; printData empties it after each sample.
                    currVecList = currVecList ?? new List<DBDataModel>();
                }
                else
                {
                    currVecMap = currVecMap ?? new Dictionary<String, DBDataModel>();
                }

                List<DBQueryConfiguration> queryConfig = dbConfig.getQueryConfiguration();
                // A new query is chosen only while queryExecuteIndex is -1. Otherwise the value
                // left from an earlier call is used unchanged.
                if (queryExecuteIndex == -1) query = queryToExecute(queryConfig, query);

                // A null query ends the run with false and no database access. The SUCCESS text
                // ends it with true, also without querying.
                if (query == null) return false;
                if (query.Equals(DBConstants.SUCCESS.ToString())) return true;

                if (dbProperty.isRunAsAsync())
                {
                    // The async path still blocks here: GetAwaiter().GetResult() waits for every
                    // database task. It rethrows the original exception rather than an
                    // AggregateException, so the catch below sees the same type as on the sync
                    // path.
                    asyncFetchAndParseData().GetAwaiter().GetResult();
                }
                else
                {
                    fetchAndParseData();
                }

                return true;
            }
            catch (Exception e)
            {
                // Every failure is logged with the stats type and then rethrown to the caller
                // unchanged.
                DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Caught exception in set and execute query for Statstype - " + dbProperty.getStatsType() + ", Execption - " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Used only when isRunAsAsync is set. A single database is queried directly on the calling
        /// thread; two or more each get their own Task.Run and are awaited together.
        /// </summary>
        private async Task asyncFetchAndParseData()
        {
            String methodName = "asyncFetchAndParseData";
            DordatorLogger.Log(className, methodName, "", "", "Method Called");

            try
            {
                List<String> databaseList = dbProperty.getDatabaseList();
                DordatorLogger.Log(className, methodName, "", "", "databaseList.Count" + databaseList.Count);

                if (databaseList.Count==1)
                {
                    executeQueryAndParseData(databaseList[0]);
                }
                else
                {
                    try
                    {
                        // The tasks run at the same time, and all of them write to the shared
                        // dbWiseErrMsg map. executeQueryAndParseData catches its own exceptions,
                        // so this catch only sees what escapes it, such as an error thrown from
                        // its finally block.
                        IEnumerable<Task> tasks = databaseList.Select(databasename =>
                          Task.Run(() => executeQueryAndParseData(databasename)));
                        await Task.WhenAll(tasks);
                    }
                    catch (Exception e)
                    {
                        DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Exception caught in DB wise thread for statstype -" + dbProperty.getStatsType() + "], Exception - " + e.ToString());
                        throw;
                    }
                }

                // Checked only after every database has run. If all of them failed,
                // DbWiseEventCapture empties the map and rethrows; otherwise it is cleared here,
                // so each run reports only its own failures.
                if (dbWiseErrMsg.Count > 0)
                {
                    DbWiseEventCapture(dbWiseErrMsg);
                    dbWiseErrMsg.Clear();
                }
            }
            catch (Exception e)
            {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Exception while parsing query data for statstype -" + dbProperty.getStatsType() + "], Exception -" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Sequential counterpart of asyncFetchAndParseData. Databases are queried one at a time in
        /// list order, with the same failure check afterwards. An empty database list queries
        /// nothing and returns normally.
        /// </summary>
        private void fetchAndParseData()
        {
            String methodName = "fetchAndParseData";
            DordatorLogger.Log(className, methodName, "", "", "Method Called");

            try
            {
                List<String> databaseList = dbProperty.getDatabaseList();
                foreach (String databasename in databaseList)
                {
                    executeQueryAndParseData(databasename);
                }

                if (dbWiseErrMsg.Count > 0)
                {
                    DbWiseEventCapture(dbWiseErrMsg);
                    dbWiseErrMsg.Clear();
                }
            }
            catch (Exception e)
            {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Exception while parsing query data for statstype -" + dbProperty.getStatsType() + "], Exception -" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Queries one database and parses its result. Any exception is logged and stored in
        /// dbWiseErrMsg rather than propagated, so callers learn of it only through
        /// DbWiseEventCapture.
        /// </summary>
        private void executeQueryAndParseData(String databasename)
        {
            String methodName = "executeQueryAndParseData";
            System.Data.IDataReader reader = null;
            System.Data.IDbCommand sqlCommand = null;
            try
            {
                DordatorLogger.Log(className, methodName, "", "", "Method Called");

                // False for both a null and an empty paramList, so executeQuery is told there are
                // no parameters in either case.
                bool isparamList = (paramList != null && paramList.Count > 0);

                // executeQuery hands back the command it creates, so the finally block disposes it.
                reader = executeQuery(query, isparamList, databasename, reader, ref sqlCommand);
                // A null reader means nothing is parsed and no failure is recorded. isFirstTime is
                // cleared only once a reader has been obtained.
                if (reader != null)
                {
                    isFirstTime = false;

                    // The configuration picks the layout. Without row-wise fetching, every result
                    // row becomes its own model. With it, the rows are name/value pairs folded
                    // into one model.
                    if (!dbConfig.isFetchRowWiseData())
                        parseAndSetData(metricInfoArrList, reader, databasename);
                    else
                        parseRowWiseData(metricInfoArrList, reader, databasename);
                }
            }
            catch (Exception e)
            {
                DordatorLogger.ErrorLog(className, methodName, monType, statsName, "DB Error in parsing query data for database -" + databasename + " & statstype -" + dbProperty.getStatsType() + "], Exception - " + e?.ToString());
                // A null database name is stored under DBConstants.sampleDB. A second failure for
                // the same key overwrites the first, so each key holds at most one exception.
                dbWiseErrMsg[databasename ?? DBConstants.sampleDB] = e;
            }
            finally
            {
                // Runs on success and failure alike, releasing the reader before the command it
                // was read from.
                closeReader(reader);
                closeSqlCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Called by both fetch paths only when at least one database failed. Only when all of them
        /// failed does it throw.
        /// </summary>
        private void DbWiseEventCapture(ConcurrentDictionary<String, Exception> dbErrMap)
        {
            StringBuilder msg = new StringBuilder();
            // When every configured database failed, the first stored exception is rethrown; the
            // order of a ConcurrentDictionary is not defined, so which one is not fixed. The map
            // is emptied first, so the next run does not count these failures again.
            if (dbErrMap.Count == dbProperty.getDatabaseList().Count)
            {
                Exception first = dbErrMap.Values.First();
                dbErrMap.Clear();
                throw first;
            }

            int cnt = 0;
            // Joins the messages with a comma and space between them: failures A and B give A, B,
            // with nothing after the last. Partial failures are only logged, so the run still
            // returns normally.
            foreach (String dbname in dbErrMap.Keys)
            {
                if (cnt < dbErrMap.Count - 1)
                    msg.Append(dbErrMap[dbname].Message + ", ");
                else
                    msg.Append(dbErrMap[dbname].Message);

                cnt++;
            }

            DordatorLogger.ErrorLog(className, "DbWiseEventCapture", monType, statsName, "Error in fetching data for databases - " + msg);
        }
        /// <summary>
        /// Each row read gets a fresh DBDataModel, filled by setDataInMap with no name/value map
        /// and then passed to addUpdateFetchedData, so n rows produce n models. An empty result
        /// logs which database had no data and returns false without adding anything. Read errors
        /// are logged and rethrown.
        /// </summary>
        public bool parseAndSetData(List<DBMetricInfo> metricList, System.Data.IDataReader reader, String databasename)
        {
            String methodName = "parseAndSetData";
            DordatorLogger.Log(className, methodName, monType, statsName, "Method Called.");
            try
            {
                bool hasData = false;
                while (reader.Read())
                {
                    hasData = true;
                    DBDataModel currRow = new DBDataModel(monType, statsName, dbConfig.getDataSeperator(), dordatorLogger, debugLevel, metricList);
                    currRow = setDataInMap(metricList, reader, currRow, null);
                    addUpdateFetchedData(currRow);
                    currRow = null;
                }

                if (!hasData)
                {
                    if (databasename != null && databasename.Length > 0)
                        DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Data not found in this time for database - " + databasename + " & for statsType - " + dbProperty.getStatsType());
                    else
                        DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Data not found in this time for statsType - " + dbProperty.getStatsType());
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                DordatorLogger.ErrorLog(className, "parseAndSetData", monType, statsName, "Error in parsing Query Data for statsType - " + dbProperty.getStatsType() + ", Excp - " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Expects a two-column result of metric name and value, and collapses all rows into a
        /// single DBDataModel. One result set therefore yields one model, whichever branch fills
        /// it.
        /// </summary>
        private bool parseRowWiseData(List<DBMetricInfo> metricList, System.Data.IDataReader reader, String databasename)
        {
            String methodName = "parseRowWiseData";
            if (debugLevel >= 2) DordatorLogger.Log(className, methodName, monType, statsName, "Method Called.");

            DBDataModel currRow = new DBDataModel(dbProperty.getMonType(), dbProperty.getStatsType(), dbConfig.getDataSeperator(), dordatorLogger, debugLevel, metricList);
            Dictionary<String, String> dbColumnMetricMap = new Dictionary<String, String>();

            try
            {
                bool hasData = false;
                // metric name, metric val
                try
                {
                    while (reader.Read())
                    {
                        hasData = true;
                        String metricName = reader.GetValue(0)?.ToString().Trim();
                        // A database null in the value column is stored as the text NaN. A name
                        // that appears twice keeps the value from its later row.
                        String metricValue = reader.IsDBNull(1) ? "NaN" : reader.GetValue(1).ToString();
                        dbColumnMetricMap[metricName] = metricValue;
                    }
                }
                catch (Exception e)
                {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Exception occured while fetching column value from db - " + e.Message);
                    throw;
                }

                if (!hasData)
                {
                    if (databasename != null && databasename.Length > 0)
                        DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Data not found in this time for database - " + databasename + " & for statsType - " + dbProperty.getStatsType());
                    else
                        DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Data not found in this time for statsType - " + dbProperty.getStatsType());

                    currRow = null;
                    return false;
                }

                /**
                 * Only real-time graph metric will be considered in real-time graph mode
                 * and in metric mode all real-time graph will be considered as regular metric
                 */
                if (dbProperty.getRealTimeGraphList() != null && dbProperty.getRealTimeGraphList().Length != 0)
                {
                    // In real-time graph mode the server destination is stored first, with time
                    // NaN. Each listed graph name follows in list order; metricList is not
                    // consulted in this branch.
                    String time = "NaN";
                    currRow.setData(dbProperty.getServerDestinationId(), dbProperty.getServer(), time);

                    String colVal;
                    long columnID = currRow.getDataMapSize()+1;

                    foreach (String col in dbProperty.getRealTimeGraphList())
                    {
                        try
                        {
                            if (col != null && col.Length > 0)
                            {
                                // The id is recomputed from the current map size before each
                                // lookup, so the names fill consecutive ids. For example, if the
                                // map holds 3 entries, the next name is stored under 4.
                                columnID = currRow.getDataMapSize() + 1; //increment & get new column

                                colVal = dbColumnMetricMap[col.Trim()];
                                currRow.setData((int)columnID, colVal, time);
                            }
                        }
                        catch (Exception e)
                        {
                            DordatorLogger.ErrorLog(className, methodName, monType, statsName, "Exception in getting value for metric name - "
                                            + col + ", hence setting default value. Excp - " + e.Message);

                            // A name missing from the result throws KeyNotFoundException at the
                            // lookup. columnID was already set for that name, so a null value
                            // fills its slot and later names keep their positions.
                            currRow.setData((int)columnID, null, time); //passing empty value
                        }
                    }
                }
                else
                {
                    // The reader is already exhausted by the loop above. setDataInMap is given the
                    // collected name/value map instead.
                    currRow = setDataInMap(metricList, reader, currRow, dbColumnMetricMap);
                }

                // Exactly one model per result set is added, in either mode, and only when at
                // least one row was read.
                addUpdateFetchedData(currRow);
                return true;
            }
            catch (Exception e)
            {
                DordatorLogger.ErrorLog(className, "parseRowWiseData", monType, statsName, "Error in parsing Query Data for statsType - " + dbProperty.getStatsType() + ", Excp - " + e.Message);
                throw;
            }
            finally
            {
                currRow = null;
                dbColumnMetricMap = null;
            }
        }

    }
}
