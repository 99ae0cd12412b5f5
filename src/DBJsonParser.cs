/*
 * Builds one DBConfiguration for a monitor from JSON. The JSON comes either from a URL-encoded
 * string passed to monConfigJsonParser, with all settings at the top level, or from a
 * configuration file in a sys folder read by jsonParser, where the sections are picked by monitor
 * type and stats type. Both paths read connection entries, timeout and parsing settings, then a
 * Queries array. Each query holds version-specific query texts and a list of metric column
 * descriptions, which become DBConnectionConfig, DBVersionInfo, DBMetricInfo and
 * DBQueryConfiguration objects. Each Query and first-time query text passes through
 * checkAndReplacePSQuery, which swaps placeholders for values from the DBMonProperty given at
 * construction. Both parse methods fill the single DBConfiguration created in the constructor and
 * return it, or log and return null when a required part is missing or a step throws.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Reflection;
using Newtonsoft.Json.Linq;
namespace DemoProg.code
{
    /// <summary>
    /// One instance serves one monitor/stats pair, because monType and statsType are fixed at
    /// construction, and both parse methods write into the dbConfig object it owns.
    /// </summary>
    class DBJsonParser
    {
        String monConfigJson;

        /// <summary>
        /// Passed as the first argument of every log call so that log lines from this class can be
        /// told apart.
        /// </summary>
        string className = "DBJsonParser";

        /// <summary>
        /// Result object created once in the constructor. Both parse methods write into this same
        /// instance and return it, so calling either method twice, or both in turn, writes into the
        /// settings already stored there rather than into a fresh object.
        /// </summary>
        DBConfiguration dbConfig = null;

        DordatorLogger dordatorLogger = null;
        /// <summary>
        /// Source of the connection type index, the monitor and stats type names, and the
        /// placeholder values that checkAndReplacePSQuery puts into query texts.
        /// </summary>
        DBMonProperty dbProperty = null;

        /// <summary>
        /// Copied from dbProperty in the constructor. jsonParser uses monType as the key of the
        /// monitor section and statsType as the key of the stats section inside it, and every log
        /// line carries both.
        /// </summary>
        String monType = "", statsType = "";

        int debugLevel = 0;
        Program dBMonitors = null;

        /// <summary>
        /// Reads the monitor and stats types from dbProperty immediately, so dbProperty must not be
        /// null. Later changes to the property object's types are not seen, because the fields keep
        /// the strings read here.
        /// </summary>
        public DBJsonParser(DBMonProperty dbProperty, DordatorLogger dordatorLogger,
            int debugLevel, Program prog)
        {
            this.dbProperty = dbProperty;
            this.dBMonitors = prog;
            this.dordatorLogger = dordatorLogger;
            this.monType = dbProperty.getMonType();
            this.statsType = dbProperty.getStatsType();
            this.debugLevel = debugLevel;
            this.dbConfig = new DBConfiguration();
        }

        /// <summary>
        /// Parses configuration given as one URL-encoded JSON string whose settings all sit at the
        /// top level, with no monitor or stats sections. Returns dbConfig on success. Returns null
        /// when the connection array is too short for the configured connection type, or when
        /// anything throws: malformed JSON, a value that will not convert, a key holding the wrong
        /// JSON kind for its cast, or a connection entry without its index property.
        /// </summary>
        public DBConfiguration monConfigJsonParser(String json)
        {
            string methodName = "monConfigJsonParser";
            DordatorLogger.Log(className, methodName, monType, statsType, "Method Called.");
            try
            {
                // The whole string is URL-decoded before parsing, so a '+' becomes a space and
                // percent escapes are resolved once here. Query texts are decoded a second time
                // further down, so "%2525" inside a query becomes "%25" here and "%" at that step.
                JObject jsonData = JObject.Parse(HttpUtility.UrlDecode(json));
                if (jsonData == null)
                {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                        "Configuration file is not in JSON format");
                    return null;
                }
                else
                {
                    // The timeout and lock settings below are read only inside this block, so they
                    // are skipped when the connection array key is absent, even if they are
                    // present in the JSON.
                    if (jsonData.GetValue(DBConstants.CYRERA_CONNECTION_URL, StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        // The key must hold a JSON array; any other kind makes this cast throw,
                        // and the catch returns null.
                        JArray connectionArray = (JArray)jsonData.GetValue(DBConstants.CYRERA_CONNECTION_URL, StringComparison.CurrentCultureIgnoreCase);
                        // The connection type is converted to an integer and used as an index that
                        // must fall within the array. With type "1" the array needs at least two
                        // entries; a count of 0 or 1 takes the else branch. A value that cannot
                        // convert to an integer throws, and the catch turns that into null.
                        if (connectionArray.Count > Convert.ToInt32(dbProperty.getConnectionType()))
                        {
                            // Every entry is stored, not only the one picked by the connection
                            // type, each under its own array position.
                            for (int urlObjCount = 0; urlObjCount < connectionArray.Count; urlObjCount++)
                            {
                                JObject connectionInfoObject = (JObject)connectionArray[urlObjCount];
                                DBConnectionConfig connectionconfig = new DBConnectionConfig();
                                if (connectionInfoObject != null)
                                {
                                    // The entry at position i must hold its URL under a property
                                    // named by that number; the entry at position 1 reads property
                                    // "1". If that property is missing, ToString is called on
                                    // null, and the whole parse ends through the catch.
                                    connectionconfig.setConnUrl(connectionInfoObject.GetValue(urlObjCount.ToString()).ToString());
                                    // Driver is optional; when it is absent, setDriver is not
                                    // called for this entry.
                                    if (connectionInfoObject.GetValue("Driver", StringComparison.CurrentCultureIgnoreCase) != null)
                                        connectionconfig.setDriver(connectionInfoObject.GetValue("Driver", StringComparison.CurrentCultureIgnoreCase).ToString());

                                    // Keyed by the array position, the same number used above to
                                    // find the URL property.
                                    dbConfig.setConnUrlMap(urlObjCount, connectionconfig);
                                }
                            }
                        }
                        else
                        {
                            // Returning here means nothing after the connection block is parsed,
                            // including the queries.
                            DordatorLogger.Log(className, methodName, monType, statsType,
                                "Connection information object for authentication type - " + dbProperty.getConnectionType() + " is null.");
                            return null;
                        }

                        // Both interval differences are turned into text and then converted, so 30
                        // and "30" both work, while 30.5 or an empty string throws and ends the
                        // parse.
                        if (jsonData.GetValue("QueryTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase) != null)
                            dbConfig.setQueryTimeoutIntervalDiff(Convert.ToInt32(jsonData.GetValue("QueryTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase).ToString()));
                        if (jsonData.GetValue("LockTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase) != null)
                            dbConfig.setLockTimeoutIntervalDiff(Convert.ToInt32(jsonData.GetValue("LockTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase).ToString()));

                        // lock timeout key 
                        if (jsonData.GetValue("LockTimeOutKey", StringComparison.CurrentCultureIgnoreCase) != null)
                            dbConfig.setLockTimeout(jsonData.GetValue("LockTimeOutKey", StringComparison.CurrentCultureIgnoreCase).ToString());

                    }

                    // Read before the Queries loop because each metric compares the separator with
                    // a single space to decide whether its alternate value is collected.
                    if (jsonData.GetValue("DataSeperator", StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setDataSeperator(jsonData.GetValue("DataSeperator", StringComparison.CurrentCultureIgnoreCase).ToString());

                    // The token is converted directly, so a JSON boolean, the text true or false
                    // in any case, or a number (nonzero gives true) are accepted; other text
                    // throws.
                    if (jsonData.GetValue("PrevMap", StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setCreatePrevMap(Convert.ToBoolean(jsonData.GetValue("PrevMap", StringComparison.CurrentCultureIgnoreCase)));

                    // Cumulative Metric check
                    if (jsonData.GetValue(DBConstants.CUMULATIVE, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setCumulative(Convert.ToBoolean(jsonData.GetValue(DBConstants.CUMULATIVE, StringComparison.CurrentCultureIgnoreCase).ToString()));

                    // fetch row wise data 
                    if (jsonData.GetValue(DBConstants.FETCH_ROW_WISE_DATA, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setFetchRowWiseData(Convert.ToBoolean(jsonData.GetValue(DBConstants.FETCH_ROW_WISE_DATA, StringComparison.CurrentCultureIgnoreCase).ToString()));


                    // key coulumn check
                    if (jsonData.GetValue(DBConstants.KEYCOLUMN, StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        // Each array element is passed to setKeyColumn in array order. Elements
                        // must be integers or integer text; anything else throws and ends the
                        // parse.
                        JArray keyColumnArr = (JArray)jsonData.GetValue(DBConstants.KEYCOLUMN, StringComparison.CurrentCultureIgnoreCase);

                        for (int index = 0; index < keyColumnArr.Count; index++)
                            dbConfig.setKeyColumn(Convert.ToInt32(keyColumnArr[index].ToString()));
                    }

                    // A single integer column number, given as a number or as integer text.
                    if (jsonData.GetValue(DBConstants.VALIDATE_COLUMN, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setValidateColumn(Convert.ToInt32(jsonData.GetValue(DBConstants.VALIDATE_COLUMN, StringComparison.CurrentCultureIgnoreCase).ToString()));
                    // compare check
                    if (jsonData.GetValue(DBConstants.COMPARE, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setCompare(jsonData.GetValue(DBConstants.COMPARE, StringComparison.CurrentCultureIgnoreCase).ToString());

                    // Here the token is turned into text first. A JSON true becomes "True" and
                    // converts, while a number such as 1 becomes "1" and throws. PrevMap above
                    // converts the token directly and accepts numbers.
                    if (jsonData.GetValue(DBConstants.IS_FIRST_TIME, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setFirstTime(Convert.ToBoolean(jsonData.GetValue(DBConstants.IS_FIRST_TIME, StringComparison.CurrentCultureIgnoreCase).ToString()));

                    // Same text-then-convert rule as the flag above: only true or false values are
                    // accepted.
                    if (jsonData.GetValue(DBConstants.EXECUTE_MULTIPLE_QUERY, StringComparison.CurrentCultureIgnoreCase) != null)
                        dbConfig.setExecuteMultipleQuery(Convert.ToBoolean(jsonData.GetValue(DBConstants.EXECUTE_MULTIPLE_QUERY, StringComparison.CurrentCultureIgnoreCase).ToString()));

                    // vector column ID 

                    if (jsonData.GetValue("VectorColumnID", StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        // Each element is passed to addVectorColID in array order and must be an
                        // integer or integer text.
                        JArray vectorColIDArray = (JArray)jsonData.GetValue("VectorColumnID", StringComparison.CurrentCultureIgnoreCase);
                        for (int index = 0; index < vectorColIDArray.Count; index++)
                            dbConfig.addVectorColID(Convert.ToInt32(vectorColIDArray[index].ToString()));
                    }

                    // Each element of Queries becomes one DBQueryConfiguration, built from its
                    // Query object (version-specific texts) and its Metrics array (column
                    // handling), and appended to dbConfig at the end of its iteration.
                    if (jsonData.GetValue("Queries", StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        JArray queries = (JArray)jsonData.GetValue("Queries", StringComparison.CurrentCultureIgnoreCase);
                        for (int queriesCount = 0; queriesCount < queries.Count; queriesCount++)
                        {
                            // Elements must be JSON objects; any other kind makes the cast throw
                            // and ends the whole parse with null.
                            JObject queryObject = (JObject)queries[queriesCount];
                            // Created even when the element has neither Query nor Metrics, in
                            // which case an empty query configuration is still added.
                            DBQueryConfiguration dbQueryConfiguration = new DBQueryConfiguration();
                            if (queryObject.GetValue("Query", StringComparison.CurrentCultureIgnoreCase) != null)
                            {
                                // Query must be an object, not a plain string, or the cast throws.
                                JObject queryInfoObject = (JObject)queryObject.GetValue("Query", StringComparison.CurrentCultureIgnoreCase);
                                // QueryExecIndex is stored on dbConfig rather than on the query
                                // being built, so each query that has it makes its own call on the
                                // shared object.
                                if (queryInfoObject.GetValue("QueryExecIndex", StringComparison.CurrentCultureIgnoreCase) != null)
                                    dbConfig.setQueryExecIdx(Convert.ToInt32(queryInfoObject.GetValue("QueryExecIndex", StringComparison.CurrentCultureIgnoreCase)));

                                if (queryInfoObject.GetValue("Version", StringComparison.CurrentCultureIgnoreCase) != null)
                                {
                                    // Each Version element becomes one DBVersionInfo holding min
                                    // and max bounds as text, the query texts, flags, a
                                    // replacement string and extra queries.
                                    JArray versionInfoObject = (JArray)queryInfoObject.GetValue("Version", StringComparison.CurrentCultureIgnoreCase);
                                    for (int versionInfoCount = 0; versionInfoCount < versionInfoObject.Count; versionInfoCount++)
                                    {
                                        // A new DBVersionInfo for each element, so settings of one
                                        // version never carry over to the next.
                                        DBVersionInfo dbVersionInfo = new DBVersionInfo();
                                        JObject versionObjectValue = (JObject)versionInfoObject[versionInfoCount];

                                        // min and max are kept as text exactly as written, so 5
                                        // and "5" give the same stored value.
                                        if (versionObjectValue.GetValue("min", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setMinVer(versionObjectValue.GetValue("min", StringComparison.CurrentCultureIgnoreCase).ToString());

                                        if (versionObjectValue.GetValue("max", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setMaxVer(versionObjectValue.GetValue("max", StringComparison.CurrentCultureIgnoreCase).ToString());

                                        if (versionObjectValue.GetValue("Query", StringComparison.CurrentCultureIgnoreCase) != null)
                                        {
                                            // The text is URL-decoded so placeholders can be
                                            // matched in plain form, substituted by
                                            // checkAndReplacePSQuery, then URL-encoded again so it
                                            // stays encoded in DBVersionInfo. Example: "a+b%3D1"
                                            // decodes to "a b=1" and, with no placeholders in it,
                                            // is encoded back as "a+b%3d1", with lowercase hex.
                                            String defaultQuery = checkAndReplacePSQuery(HttpUtility.UrlDecode(versionObjectValue.GetValue("Query", StringComparison.CurrentCultureIgnoreCase).ToString()));
                                            dbVersionInfo.setQuery(HttpUtility.UrlEncode(defaultQuery));
                                        }

                                        // The first-time query goes through the same decode,
                                        // substitute and encode steps as Query.
                                        if (versionObjectValue.GetValue(DBConstants.FIRST_TIME_QUERY, StringComparison.CurrentCultureIgnoreCase) != null)
                                        {
                                            String firstTimeQuery = checkAndReplacePSQuery(HttpUtility.UrlDecode(versionObjectValue.GetValue(DBConstants.FIRST_TIME_QUERY, StringComparison.CurrentCultureIgnoreCase).ToString()));
                                            dbVersionInfo.setFirstTimeQuery(HttpUtility.UrlEncode(firstTimeQuery));
                                        }

                                        // ExecuteOnce, DatabaseQuery and ExecuteEveryTime are
                                        // converted straight from the token, so JSON booleans,
                                        // true or false text and numbers are accepted.
                                        if (versionObjectValue.GetValue("ExecuteOnce", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setExecuteOnce(Convert.ToBoolean(versionObjectValue.GetValue("ExecuteOnce", StringComparison.CurrentCultureIgnoreCase)));

                                        if (versionObjectValue.GetValue("DatabaseQuery", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setDatabaseQuery(Convert.ToBoolean(versionObjectValue.GetValue("DatabaseQuery", StringComparison.CurrentCultureIgnoreCase)));

                                        if (versionObjectValue.GetValue("ExecuteEveryTime", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setExecuteEveryTime(Convert.ToBoolean(versionObjectValue.GetValue("ExecuteEveryTime", StringComparison.CurrentCultureIgnoreCase)));

                                        // At version level ReplaceBy is a single string; at metric
                                        // level further down it is an array.
                                        if (versionObjectValue.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbVersionInfo.setReplaceBy(versionObjectValue.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase).ToString());

                                        // Extra queries are passed to setMultipleQueryList one by
                                        // one as raw text, without the decode and placeholder step
                                        // applied to Query.
                                        if (versionObjectValue.GetValue(DBConstants.MULTIPLE_QUERIES, StringComparison.CurrentCultureIgnoreCase) != null)
                                        {
                                            JArray jMulQueries = (JArray)versionObjectValue.GetValue(DBConstants.MULTIPLE_QUERIES, StringComparison.CurrentCultureIgnoreCase);
                                            for (int queryCount = 0; queryCount < jMulQueries.Count; queryCount++)
                                                dbVersionInfo.setMultipleQueryList(jMulQueries[queryCount].ToString());
                                        }

                                        // Called once per Version element, in array order.
                                        dbQueryConfiguration.AddVersionWiseQueryInfo(dbVersionInfo);

                                    }
                                }
                            }

                            // Collects, for this query only, the alternate values of published
                            // metrics, each followed by a space. It starts empty for every query.
                            StringBuilder nanVals = new StringBuilder();

                            if (queryObject.GetValue("Metrics", StringComparison.CurrentCultureIgnoreCase) != null)
                            {
                                // Metrics must be an array of objects; each element yields one
                                // DBMetricInfo.
                                JArray metricInfoArray = (JArray)queryObject.GetValue("Metrics", StringComparison.CurrentCultureIgnoreCase);

                                for (int metricInfoCount = 0; metricInfoCount < metricInfoArray.Count; metricInfoCount++)
                                {
                                    // Both stay -1 when ColumnID or DestinationID is absent.
                                    int colId = -1, destId = -1;
                                    JObject metricObject = (JObject)metricInfoArray[metricInfoCount];
                                    if (metricObject.GetValue("ColumnID", StringComparison.CurrentCultureIgnoreCase) != null)
                                        colId = Convert.ToInt32(metricObject.GetValue("ColumnID", StringComparison.CurrentCultureIgnoreCase));

                                    if (metricObject.GetValue("DestinationID", StringComparison.CurrentCultureIgnoreCase) != null)
                                        destId = Convert.ToInt32(metricObject.GetValue("DestinationID", StringComparison.CurrentCultureIgnoreCase));

                                    // Shifts ColumnID down by one: 3 becomes 2 and 1 becomes 0,
                                    // while 0 and the missing-value -1 pass through unchanged.
                                    // jsonParser does not apply this shift.
                                    if (colId >= 1)
                                        colId = colId - 1;

                                    // The column and destination ids are fixed at construction;
                                    // every other metric setting below is set only when its key is
                                    // present.
                                    DBMetricInfo metricInfo = new DBMetricInfo(colId, destId);

                                    // The key is spelled MultipleBy. It and DivideBy must be
                                    // integers or integer text.
                                    if (metricObject.GetValue("MultipleBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setMultiplyBy(Convert.ToInt32(metricObject.GetValue("MultipleBy", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("DivideBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setDivideBy(Convert.ToInt32(metricObject.GetValue("DivideBy", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("Formula", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setFormula(metricObject.GetValue("Formula", StringComparison.CurrentCultureIgnoreCase).ToString());

                                    if (metricObject.GetValue("DataType", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setDataType(metricObject.GetValue("DataType", StringComparison.CurrentCultureIgnoreCase).ToString());

                                    // ColumnKey is looked up by exact, case-sensitive name, unlike
                                    // most keys here, so "columnkey" would not be found.
                                    if (metricObject.GetValue("ColumnKey") != null)
                                        metricInfo.setColKey(metricObject.GetValue("ColumnKey").ToString());

                                    if (metricObject.GetValue("PublishMetric", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setPublishMetric(Convert.ToBoolean(metricObject.GetValue("PublishMetric", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("Description", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setDescription(metricObject.GetValue("Description", StringComparison.CurrentCultureIgnoreCase).ToString());

                                    // MaxSize must be an integer.
                                    if (metricObject.GetValue("MaxSize", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setMaxSize(Convert.ToInt32(metricObject.GetValue("MaxSize", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("Encode", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setEncode(Convert.ToBoolean(metricObject.GetValue("Encode", StringComparison.CurrentCultureIgnoreCase)));

                                    // The alternate value is kept as text and is what the
                                    // separator check below appends for published metrics.
                                    if (metricObject.GetValue("AlternateValue", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setAlternateVal(metricObject.GetValue("AlternateValue", StringComparison.CurrentCultureIgnoreCase).ToString());
                                    if (metricObject.GetValue("GraphType", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setGraphType(metricObject.GetValue("GraphType", StringComparison.CurrentCultureIgnoreCase).ToString());

                                    // ConvertToHashCode and ConvertToMD5 are converted straight
                                    // from the token.
                                    if (metricObject.GetValue("ConvertToHashCode", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setConvertToHashCode(Convert.ToBoolean(metricObject.GetValue("ConvertToHashCode", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("ConvertToMD5", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setConvertToMD5(Convert.ToBoolean(metricObject.GetValue("ConvertToMD5", StringComparison.CurrentCultureIgnoreCase)));

                                    // hashCodeIndex and convertToMD5Id must be integers or integer
                                    // text.
                                    if (metricObject.GetValue("hashCodeIndex", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setHashCodeIndex(Convert.ToInt32(metricObject.GetValue("hashCodeIndex", StringComparison.CurrentCultureIgnoreCase)));

                                    if (metricObject.GetValue("convertToMD5Id", StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setConvertToMD5Id(Convert.ToInt32(metricObject.GetValue("convertToMD5Id", StringComparison.CurrentCultureIgnoreCase)));


                                    // Each element is passed to setDerivedMetricID in array order
                                    // and must be an integer or integer text.
                                    if (metricObject.GetValue("DerivedMetricID", StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JArray jderivedMetricIDArr = (JArray)metricObject.GetValue("DerivedMetricID", StringComparison.CurrentCultureIgnoreCase);
                                        for (int derivedIdCount = 0; derivedIdCount < jderivedMetricIDArr.Count; derivedIdCount++)
                                            metricInfo.setDerivedMetricID(Convert.ToInt32(jderivedMetricIDArr[derivedIdCount].ToString()));
                                    }

                                    // Like ColumnKey, PrefixAppend is matched by exact,
                                    // case-sensitive name.
                                    if (metricObject.GetValue("PrefixAppend") != null)
                                        metricInfo.setPrefixAppend(metricObject.GetValue("PrefixAppend").ToString());

                                    // At metric level ReplaceBy must be an array, and each element
                                    // is handed to setReplaceBy in turn. A plain string here makes
                                    // the JArray cast throw.
                                    if (metricObject.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JArray replArr = (JArray)metricObject.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase);
                                        for (int replArrCount = 0; replArrCount < replArr.Count; replArrCount++)
                                            metricInfo.setReplaceBy(replArr[replArrCount].ToString());
                                    }

                                    // Each skip value is passed to setSkipVal as text, in array
                                    // order.
                                    if (metricObject.GetValue("SkipVal", StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JArray jskipArr = (JArray)metricObject.GetValue("SkipVal", StringComparison.CurrentCultureIgnoreCase);
                                        for (int skipArrCount = 0; skipArrCount < jskipArr.Count; skipArrCount++)
                                            metricInfo.setSkipVal(jskipArr[skipArrCount].ToString());
                                    }

                                    // Digest entries are passed to setDigestArr as text, in array
                                    // order.
                                    if (metricObject.GetValue(DBConstants.DIGEST_LIST, StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JArray jdigestArr = (JArray)metricObject.GetValue(DBConstants.DIGEST_LIST, StringComparison.CurrentCultureIgnoreCase);
                                        for (int skipArrCount = 0; skipArrCount < jdigestArr.Count; skipArrCount++)
                                            metricInfo.setDigestArr(jdigestArr[skipArrCount].ToString());
                                    }

                                    // CONVERT_DIGEST, DECODE_VAL and HTML_DECODE are turned into
                                    // text before conversion, so they must be true or false
                                    // values; a number throws.
                                    if (metricObject.GetValue(DBConstants.CONVERT_DIGEST, StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setConvertDigest(Convert.ToBoolean(metricObject.GetValue(DBConstants.CONVERT_DIGEST, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                    // The digest replace pattern is stored as text exactly as
                                    // written.
                                    if (metricObject.GetValue(DBConstants.DIGEST_REPLACE_PATTERN, StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setReplDigestChar(metricObject.GetValue(DBConstants.DIGEST_REPLACE_PATTERN, StringComparison.CurrentCultureIgnoreCase).ToString());

                                    if (metricObject.GetValue(DBConstants.DECODE_VAL, StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setDecode(Convert.ToBoolean(metricObject.GetValue(DBConstants.DECODE_VAL, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                    if (metricObject.GetValue(DBConstants.HTML_DECODE, StringComparison.CurrentCultureIgnoreCase) != null)
                                        metricInfo.setHtmlDecode(Convert.ToBoolean(metricObject.GetValue(DBConstants.HTML_DECODE, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                    // The mapping must be a JSON object. Each property becomes one
                                    // key/value pair, with the value stored as text.
                                    if (metricObject.GetValue(DBConstants.MAPPING_LIST, StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JObject mappingObj = (JObject)metricObject.GetValue(DBConstants.MAPPING_LIST, StringComparison.CurrentCultureIgnoreCase);
                                        // Property names are taken from the object itself, so the
                                        // GetValue lookup below finds every one of them.
                                        IList<string> mapKeys = mappingObj.Properties().Select(p => p.Name).ToList();
                                        foreach (string key in mapKeys)
                                            metricInfo.setMappingMap(key, mappingObj.GetValue(key).ToString());
                                    }

                                    // Only when the data separator is a single space does a
                                    // published metric add its alternate value. Example: published
                                    // metrics with AlternateValue "-1" and "0", plus one
                                    // unpublished metric, give "-1 0 " with the trailing space
                                    // kept.
                                    if (dbConfig.getDataSeperator().Equals(" "))
                                    {
                                        if (metricInfo.getPublishMetric())
                                            nanVals.Append(metricInfo.getAlternateVal()).Append(" ");
                                    }

                                    // Called once per metric, after all of its settings are
                                    // applied.
                                    dbQueryConfiguration.AddMetricMetaData(metricInfo);
                                }
                            }

                            // Called once per query with that query's string; the string is empty
                            // when no metric qualified or when Metrics is absent.
                            dbConfig.setNaNValue(nanVals.ToString());
                            // The query configuration is added even when it has no Query or
                            // Metrics object.
                            dbConfig.addQueryConfiguration(dbQueryConfiguration);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from decoding, parsing, casting, converting or a setter ends here.
                // Settings already written to dbConfig before the failure remain in that shared
                // object even though null is returned.
                DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                    "Exception in parsing json." + ex.Message);
                return null;
            }

            // Reached when parsing finishes without an early return, including when the connection
            // array key is absent and no connections were read.
            return dbConfig;
        }

        /// <summary>
        /// Loads the configuration file, then reads the section named by monType and, inside it,
        /// the section named by statsType. The top level holds SERVERNAME_LIST and the monitor
        /// objects. Each monitor holds CONNECTION_URL, timeout settings and one object per stats
        /// type, which carries the same settings and Queries that monConfigJsonParser reads at its
        /// top level. Returns dbConfig, or null after logging when the file is missing or invalid,
        /// a section is absent, or the connection array is too short.
        /// </summary>
        public DBConfiguration jsonParser()
        {
            string methodName = "jsonParser";
            DordatorLogger.Log(className, methodName, monType, statsType, "Method Called.");
            string configFilePath = null;
            try
            {
                Type type = typeof(DBJsonParser);
                string dll_Currnt_Path = Path.GetDirectoryName(type.Assembly.Location);
                // The file sits in a sys folder beside the assembly's own folder: with the
                // assembly at A/B/bin/x.dll, the path is A/B/sys/ followed by
                // DB_CONFIGURATION_FILE.
                configFilePath = Path.GetDirectoryName(dll_Currnt_Path) + Path.DirectorySeparatorChar + "sys" + Path.DirectorySeparatorChar + DBConstants.DB_CONFIGURATION_FILE;
                // The file is read as plain text. A missing file throws FileNotFoundException,
                // which has its own handler below; text that is not a JSON object lands in the
                // general catch.
                JObject jsonData = JObject.Parse(File.ReadAllText(configFilePath));
                if (jsonData == null)
                {
                    DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                        "Configuration file at " + configFilePath + " is not in JSON format");
                    return null;
                }
                else
                {

                    // uplaod servername
                    if (jsonData.GetValue(DBConstants.SERVERNAME_LIST, StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        // Server names are read from the top level before the monitor lookup, so
                        // they are already in dbConfig even when the monitor section is found
                        // missing and null is returned.
                        JArray serverNameArray = (JArray)jsonData.GetValue(DBConstants.SERVERNAME_LIST, StringComparison.CurrentCultureIgnoreCase);
                        for (int wwn = 0; wwn < serverNameArray.Count; wwn++)
                            dbConfig.setServernameList(serverNameArray[wwn].ToString());
                    }

                    // The monitor section is found by monType, ignoring case under the current
                    // culture, and must be a JSON object.
                    if (jsonData.GetValue(monType, StringComparison.CurrentCultureIgnoreCase) != null)
                    {
                        JObject monitorObject = (JObject)jsonData.GetValue(monType, StringComparison.CurrentCultureIgnoreCase);

                        // A missing CONNECTION_URL does not fail the parse, but then the timeout
                        // and lock settings of this monitor are skipped too, because they are read
                        // only inside this block.
                        if (monitorObject.GetValue("CONNECTION_URL", StringComparison.CurrentCultureIgnoreCase) != null)
                        {

                            JArray connectionArray = (JArray)monitorObject.GetValue("CONNECTION_URL", StringComparison.CurrentCultureIgnoreCase);
                            // Same rule as monConfigJsonParser: the connection type is an index
                            // that must fall within the array, so type "2" needs at least three
                            // entries.
                            if (connectionArray.Count > Convert.ToInt32(dbProperty.getConnectionType()))
                            {
                                for (int urlObjCount = 0; urlObjCount < connectionArray.Count; urlObjCount++)
                                {
                                    JObject connectionInfoObject = (JObject)connectionArray[urlObjCount];
                                    DBConnectionConfig connectionconfig = new DBConnectionConfig();
                                    if (connectionInfoObject != null)
                                    {
                                        // The entry at position i must hold its URL under the
                                        // property named i; if it does not, ToString on null
                                        // throws and the general catch returns null.
                                        connectionconfig.setConnUrl(connectionInfoObject.GetValue(urlObjCount.ToString()).ToString());
                                        DordatorLogger.Log(className, methodName, monType, statsType,
                                            "connection string is set for index " + urlObjCount);
                                        if (connectionInfoObject.GetValue("Driver", StringComparison.CurrentCultureIgnoreCase) != null)
                                            connectionconfig.setDriver(connectionInfoObject.GetValue("Driver", StringComparison.CurrentCultureIgnoreCase).ToString());

                                        dbConfig.setConnUrlMap(urlObjCount, connectionconfig);
                                    }
                                }
                            }
                            else
                            {
                                DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                                    "Connection information object for authentication type - " + dbProperty.getConnectionType() + " is null.");
                                return null;
                            }

                            // The interval differences are converted from text, so a non-integer
                            // value throws and ends the parse.
                            if (monitorObject.GetValue("QueryTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setQueryTimeoutIntervalDiff(Convert.ToInt32(monitorObject.GetValue("QueryTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase).ToString()));
                            if (monitorObject.GetValue("LockTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setLockTimeoutIntervalDiff(Convert.ToInt32(monitorObject.GetValue("LockTimeOutIntervalDiff", StringComparison.CurrentCultureIgnoreCase).ToString()));

                            // lock timeout key 
                            if (monitorObject.GetValue("LockTimeOutKey", StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setLockTimeout(monitorObject.GetValue("LockTimeOutKey", StringComparison.CurrentCultureIgnoreCase).ToString());

                        }

                        // Everything from here on comes from the stats section, which is laid out
                        // like the top level of monConfigJsonParser's input.
                        if (monitorObject.GetValue(statsType, StringComparison.CurrentCultureIgnoreCase) != null)
                        {
                            // The stats section must be a JSON object, or this cast throws.
                            JObject statsObject = (JObject)monitorObject.GetValue(statsType, StringComparison.CurrentCultureIgnoreCase);

                            // parser entry 
                            if (statsObject.GetValue("DataSeperator", StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setDataSeperator(statsObject.GetValue("DataSeperator", StringComparison.CurrentCultureIgnoreCase).ToString());

                            // prev map entry 
                            if (statsObject.GetValue("PrevMap", StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setCreatePrevMap(Convert.ToBoolean(statsObject.GetValue("PrevMap", StringComparison.CurrentCultureIgnoreCase)));

                            // Cumulative Metric check
                            if (statsObject.GetValue(DBConstants.CUMULATIVE, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setCumulative(Convert.ToBoolean(statsObject.GetValue(DBConstants.CUMULATIVE, StringComparison.CurrentCultureIgnoreCase).ToString()));

                            // fetch row wise data 
                            if (statsObject.GetValue(DBConstants.FETCH_ROW_WISE_DATA, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setFetchRowWiseData(Convert.ToBoolean(statsObject.GetValue(DBConstants.FETCH_ROW_WISE_DATA, StringComparison.CurrentCultureIgnoreCase).ToString()));


                            // key coulumn check
                            if (statsObject.GetValue(DBConstants.KEYCOLUMN, StringComparison.CurrentCultureIgnoreCase) != null)
                            {
                                JArray keyColumnArr = (JArray)statsObject.GetValue(DBConstants.KEYCOLUMN, StringComparison.CurrentCultureIgnoreCase);

                                for (int index = 0; index < keyColumnArr.Count; index++)
                                    dbConfig.setKeyColumn(Convert.ToInt32(keyColumnArr[index].ToString()));
                            }

                            if (statsObject.GetValue(DBConstants.VALIDATE_COLUMN, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setValidateColumn(Convert.ToInt32(statsObject.GetValue(DBConstants.VALIDATE_COLUMN, StringComparison.CurrentCultureIgnoreCase).ToString()));
                            // compare check
                            if (statsObject.GetValue(DBConstants.COMPARE, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setCompare(statsObject.GetValue(DBConstants.COMPARE, StringComparison.CurrentCultureIgnoreCase).ToString());

                            if (statsObject.GetValue(DBConstants.IS_FIRST_TIME, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setFirstTime(Convert.ToBoolean(statsObject.GetValue(DBConstants.IS_FIRST_TIME, StringComparison.CurrentCultureIgnoreCase).ToString()));

                            if (statsObject.GetValue(DBConstants.EXECUTE_MULTIPLE_QUERY, StringComparison.CurrentCultureIgnoreCase) != null)
                                dbConfig.setExecuteMultipleQuery(Convert.ToBoolean(statsObject.GetValue(DBConstants.EXECUTE_MULTIPLE_QUERY, StringComparison.CurrentCultureIgnoreCase).ToString()));

                            // vector column ID 

                            if (statsObject.GetValue("VectorColumnID", StringComparison.CurrentCultureIgnoreCase) != null)
                            {
                                JArray vectorColIDArray = (JArray)statsObject.GetValue("VectorColumnID", StringComparison.CurrentCultureIgnoreCase);
                                for (int index = 0; index < vectorColIDArray.Count; index++)
                                    dbConfig.addVectorColID(Convert.ToInt32(vectorColIDArray[index].ToString()));
                            }

                            // Each element of Queries becomes one DBQueryConfiguration, appended
                            // to dbConfig at the end of its iteration.
                            if (statsObject.GetValue("Queries", StringComparison.CurrentCultureIgnoreCase) != null)
                            {
                                DordatorLogger.Log(className, methodName, monType, statsType,
                                        "Parsing Queries.");
                                JArray queries = (JArray)statsObject.GetValue("Queries", StringComparison.CurrentCultureIgnoreCase);
                                for (int queriesCount = 0; queriesCount < queries.Count; queriesCount++)
                                {
                                    // Non-object elements make this cast throw and end the parse
                                    // with null.
                                    JObject queryObject = (JObject)queries[queriesCount];
                                    DBQueryConfiguration dbQueryConfiguration = new DBQueryConfiguration();
                                    if (queryObject.GetValue("Query", StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JObject queryInfoObject = (JObject)queryObject.GetValue("Query", StringComparison.CurrentCultureIgnoreCase);
                                        // Like monConfigJsonParser, this stores the execution
                                        // index on dbConfig, not on the query being built.
                                        if (queryInfoObject.GetValue("QueryExecIndex", StringComparison.CurrentCultureIgnoreCase) != null)
                                            dbConfig.setQueryExecIdx(Convert.ToInt32(queryInfoObject.GetValue("QueryExecIndex", StringComparison.CurrentCultureIgnoreCase)));

                                        if (queryInfoObject.GetValue("Version", StringComparison.CurrentCultureIgnoreCase) != null)
                                        {
                                            JArray versionInfoObject = (JArray)queryInfoObject.GetValue("Version", StringComparison.CurrentCultureIgnoreCase);
                                            for (int versionInfoCount = 0; versionInfoCount < versionInfoObject.Count; versionInfoCount++)
                                            {
                                                DBVersionInfo dbVersionInfo = new DBVersionInfo();
                                                JObject versionObjectValue = (JObject)versionInfoObject[versionInfoCount];

                                                if (versionObjectValue.GetValue("min", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setMinVer(versionObjectValue.GetValue("min", StringComparison.CurrentCultureIgnoreCase).ToString());

                                                if (versionObjectValue.GetValue("max", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setMaxVer(versionObjectValue.GetValue("max", StringComparison.CurrentCultureIgnoreCase).ToString());

                                                // Query texts are decoded, passed through
                                                // checkAndReplacePSQuery, and encoded again, as in
                                                // monConfigJsonParser.
                                                if (versionObjectValue.GetValue("Query", StringComparison.CurrentCultureIgnoreCase) != null)
                                                {
                                                    String defaultQuery = checkAndReplacePSQuery(HttpUtility.UrlDecode(versionObjectValue.GetValue("Query", StringComparison.CurrentCultureIgnoreCase).ToString()));
                                                    dbVersionInfo.setQuery(HttpUtility.UrlEncode(defaultQuery));
                                                }

                                                if (versionObjectValue.GetValue(DBConstants.FIRST_TIME_QUERY, StringComparison.CurrentCultureIgnoreCase) != null)
                                                {
                                                    String firstTimeQuery = checkAndReplacePSQuery(HttpUtility.UrlDecode(versionObjectValue.GetValue(DBConstants.FIRST_TIME_QUERY, StringComparison.CurrentCultureIgnoreCase).ToString()));
                                                    dbVersionInfo.setFirstTimeQuery(HttpUtility.UrlEncode(firstTimeQuery));
                                                }

                                                if (versionObjectValue.GetValue("ExecuteOnce", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setExecuteOnce(Convert.ToBoolean(versionObjectValue.GetValue("ExecuteOnce", StringComparison.CurrentCultureIgnoreCase)));

                                                if (versionObjectValue.GetValue("DatabaseQuery", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setDatabaseQuery(Convert.ToBoolean(versionObjectValue.GetValue("DatabaseQuery", StringComparison.CurrentCultureIgnoreCase)));

                                                if (versionObjectValue.GetValue("ExecuteEveryTime", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setExecuteEveryTime(Convert.ToBoolean(versionObjectValue.GetValue("ExecuteEveryTime", StringComparison.CurrentCultureIgnoreCase)));

                                                if (versionObjectValue.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                                    dbVersionInfo.setReplaceBy(versionObjectValue.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase).ToString());

                                                // Extra queries are stored as raw text, without
                                                // placeholder substitution.
                                                if (versionObjectValue.GetValue(DBConstants.MULTIPLE_QUERIES, StringComparison.CurrentCultureIgnoreCase) != null)
                                                {
                                                    JArray jMulQueries = (JArray)versionObjectValue.GetValue(DBConstants.MULTIPLE_QUERIES, StringComparison.CurrentCultureIgnoreCase);
                                                    for (int queryCount = 0; queryCount < jMulQueries.Count; queryCount++)
                                                        dbVersionInfo.setMultipleQueryList(jMulQueries[queryCount].ToString());
                                                }

                                                // Logs each version entry once it is fully
                                                // populated, using DBVersionInfo's ToString.
                                                DordatorLogger.Log(className, methodName, monType, statsType,
                                                "Version Info - " + dbVersionInfo.ToString());

                                                dbQueryConfiguration.AddVersionWiseQueryInfo(dbVersionInfo);

                                            }
                                        }
                                    }

                                    // Reset for each query, so the alternate values collected
                                    // never mix across queries.
                                    StringBuilder nanVals = new StringBuilder();

                                    if (queryObject.GetValue("Metrics", StringComparison.CurrentCultureIgnoreCase) != null)
                                    {
                                        JArray metricInfoArray = (JArray)queryObject.GetValue("Metrics", StringComparison.CurrentCultureIgnoreCase);

                                        for (int metricInfoCount = 0; metricInfoCount < metricInfoArray.Count; metricInfoCount++)
                                        {
                                            // Both stay -1 when their keys are absent.
                                            int colId = -1, destId = -1;
                                            JObject metricObject = (JObject)metricInfoArray[metricInfoCount];
                                            if (metricObject.GetValue("ColumnID", StringComparison.CurrentCultureIgnoreCase) != null)
                                                colId = Convert.ToInt32(metricObject.GetValue("ColumnID", StringComparison.CurrentCultureIgnoreCase));

                                            if (metricObject.GetValue("DestinationID", StringComparison.CurrentCultureIgnoreCase) != null)
                                                destId = Convert.ToInt32(metricObject.GetValue("DestinationID", StringComparison.CurrentCultureIgnoreCase));

                                            // ColumnID is passed as written, without the decrement
                                            // applied in monConfigJsonParser, so ColumnID 3 stays
                                            // 3 on this path but becomes 2 there.
                                            DBMetricInfo metricInfo = new DBMetricInfo(colId, destId);

                                            if (metricObject.GetValue("MultipleBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setMultiplyBy(Convert.ToInt32(metricObject.GetValue("MultipleBy", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("DivideBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setDivideBy(Convert.ToInt32(metricObject.GetValue("DivideBy", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("Formula", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setFormula(metricObject.GetValue("Formula", StringComparison.CurrentCultureIgnoreCase).ToString());

                                            if (metricObject.GetValue("DataType", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setDataType(metricObject.GetValue("DataType", StringComparison.CurrentCultureIgnoreCase).ToString());

                                            // Case-sensitive lookup, as with PrefixAppend further
                                            // down.
                                            if (metricObject.GetValue("ColumnKey") != null)
                                                metricInfo.setColKey(metricObject.GetValue("ColumnKey").ToString());

                                            if (metricObject.GetValue("PublishMetric", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setPublishMetric(Convert.ToBoolean(metricObject.GetValue("PublishMetric", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("Description", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setDescription(metricObject.GetValue("Description", StringComparison.CurrentCultureIgnoreCase).ToString());

                                            if (metricObject.GetValue("MaxSize", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setMaxSize(Convert.ToInt32(metricObject.GetValue("MaxSize", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("Encode", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setEncode(Convert.ToBoolean(metricObject.GetValue("Encode", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("AlternateValue", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setAlternateVal(metricObject.GetValue("AlternateValue", StringComparison.CurrentCultureIgnoreCase).ToString());
                                            if (metricObject.GetValue("GraphType", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setGraphType(metricObject.GetValue("GraphType", StringComparison.CurrentCultureIgnoreCase).ToString());

                                            if (metricObject.GetValue("ConvertToHashCode", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setConvertToHashCode(Convert.ToBoolean(metricObject.GetValue("ConvertToHashCode", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("ConvertToMD5", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setConvertToMD5(Convert.ToBoolean(metricObject.GetValue("ConvertToMD5", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("hashCodeIndex", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setHashCodeIndex(Convert.ToInt32(metricObject.GetValue("hashCodeIndex", StringComparison.CurrentCultureIgnoreCase)));

                                            if (metricObject.GetValue("convertToMD5Id", StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setConvertToMD5Id(Convert.ToInt32(metricObject.GetValue("convertToMD5Id", StringComparison.CurrentCultureIgnoreCase)));


                                            if (metricObject.GetValue("DerivedMetricID", StringComparison.CurrentCultureIgnoreCase) != null)
                                            {
                                                JArray jderivedMetricIDArr = (JArray)metricObject.GetValue("DerivedMetricID", StringComparison.CurrentCultureIgnoreCase);
                                                for (int derivedIdCount = 0; derivedIdCount < jderivedMetricIDArr.Count; derivedIdCount++)
                                                    metricInfo.setDerivedMetricID(Convert.ToInt32(jderivedMetricIDArr[derivedIdCount].ToString()));
                                            }

                                            if (metricObject.GetValue("PrefixAppend") != null)
                                                metricInfo.setPrefixAppend(metricObject.GetValue("PrefixAppend").ToString());

                                            // Must be an array here; a plain string makes the cast
                                            // throw.
                                            if (metricObject.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase) != null)
                                            {
                                                JArray replArr = (JArray)metricObject.GetValue("ReplaceBy", StringComparison.CurrentCultureIgnoreCase);
                                                for (int replArrCount = 0; replArrCount < replArr.Count; replArrCount++)
                                                    metricInfo.setReplaceBy(replArr[replArrCount].ToString());
                                            }

                                            if (metricObject.GetValue("SkipVal", StringComparison.CurrentCultureIgnoreCase) != null)
                                            {
                                                JArray jskipArr = (JArray)metricObject.GetValue("SkipVal", StringComparison.CurrentCultureIgnoreCase);
                                                for (int skipArrCount = 0; skipArrCount < jskipArr.Count; skipArrCount++)
                                                    metricInfo.setSkipVal(jskipArr[skipArrCount].ToString());
                                            }

                                            if (metricObject.GetValue(DBConstants.DIGEST_LIST, StringComparison.CurrentCultureIgnoreCase) != null)
                                            {
                                                JArray jdigestArr = (JArray)metricObject.GetValue(DBConstants.DIGEST_LIST, StringComparison.CurrentCultureIgnoreCase);
                                                for (int skipArrCount = 0; skipArrCount < jdigestArr.Count; skipArrCount++)
                                                    metricInfo.setDigestArr(jdigestArr[skipArrCount].ToString());
                                            }

                                            if (metricObject.GetValue(DBConstants.CONVERT_DIGEST, StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setConvertDigest(Convert.ToBoolean(metricObject.GetValue(DBConstants.CONVERT_DIGEST, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                            if (metricObject.GetValue(DBConstants.DIGEST_REPLACE_PATTERN, StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setReplDigestChar(metricObject.GetValue(DBConstants.DIGEST_REPLACE_PATTERN, StringComparison.CurrentCultureIgnoreCase).ToString());

                                            if (metricObject.GetValue(DBConstants.DECODE_VAL, StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setDecode(Convert.ToBoolean(metricObject.GetValue(DBConstants.DECODE_VAL, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                            if (metricObject.GetValue(DBConstants.HTML_DECODE, StringComparison.CurrentCultureIgnoreCase) != null)
                                                metricInfo.setHtmlDecode(Convert.ToBoolean(metricObject.GetValue(DBConstants.HTML_DECODE, StringComparison.CurrentCultureIgnoreCase).ToString()));

                                            // Each property of the mapping object is stored with
                                            // its value as text.
                                            if (metricObject.GetValue(DBConstants.MAPPING_LIST, StringComparison.CurrentCultureIgnoreCase) != null)
                                            {
                                                JObject mappingObj = (JObject)metricObject.GetValue(DBConstants.MAPPING_LIST, StringComparison.CurrentCultureIgnoreCase);
                                                IList<string> mapKeys = mappingObj.Properties().Select(p => p.Name).ToList();
                                                foreach (string key in mapKeys)
                                                    metricInfo.setMappingMap(key, mappingObj.GetValue(key).ToString());
                                            }

                                            // A published metric adds its alternate value plus a
                                            // space only when the separator is a single space.
                                            if (dbConfig.getDataSeperator().Equals(" "))
                                            {
                                                if (metricInfo.getPublishMetric())
                                                    nanVals.Append(metricInfo.getAlternateVal()).Append(" ");
                                            }

                                            // Logs each metric after all of its settings are
                                            // applied, using DBMetricInfo's ToString.
                                            DordatorLogger.Log(className, methodName, monType, statsType,
                                                "Metric Info - " + metricInfo.ToString());

                                            dbQueryConfiguration.AddMetricMetaData(metricInfo);
                                        }
                                    }

                                    // One call per query, with that query's collected string,
                                    // which may be empty.
                                    dbConfig.setNaNValue(nanVals.ToString());
                                    dbConfig.addQueryConfiguration(dbQueryConfiguration);
                                }
                            }
                        }
                        else
                        {
                            // A missing stats section is accepted only when statsType equals
                            // DBConstants.QUERY, ignoring case. dbConfig is then returned with
                            // server names and connection data but nothing from a stats section.
                            if (statsType.Equals(DBConstants.QUERY, StringComparison.CurrentCultureIgnoreCase))
                                return dbConfig;

                            // Any other stats type without a section is an error.
                            DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                                "Entry for StatsType - " + statsType + " is missing.");

                            return null;
                        }
                    }
                    else
                    {
                        // Without the monitor section nothing beyond the server names is read.
                        DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                            "Entry for monitor - " + monType + " is missing.");

                        return null;
                    }
                }

                // Success path: the shared dbConfig is returned.
                return dbConfig;
            }
            catch (FileNotFoundException fileNFExp)
            {
                // This handler only logs and does not return, so control falls through to the
                // final return null.
                DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                    "File " + configFilePath + " not exist on agent side. Excp - " + fileNFExp);
            }
            catch (Exception exp)
            {
                // Covers malformed JSON, wrong casts, failed conversions and a connection entry
                // missing its index property; each of these yields null.
                DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                    "Error in parsing the monitor json configuration file. " + exp.Message);
                return null;
            }

            // Reached only after the FileNotFoundException handler.
            return null;
        }

        /// <summary>
        /// Replaces placeholders in a decoded query text: first the TEST_RUN token with the
        /// test-run value, then each key of the other-params map with its value, then the
        /// ROWS_LIMIT token with the row limit. Replacement is plain text and covers every
        /// occurrence. Order matters, because a value inserted by an earlier step can be replaced
        /// by a later one: a map value containing the ROWS_LIMIT token ends up holding the limit.
        /// </summary>
        private String checkAndReplacePSQuery(String query)
        {
            string methodName = "checkAndReplacePSQuery";
            try
            {
                // Every occurrence of the test-run token is replaced by the value's text form.
                query = query.Replace(DBConstants.TEST_RUN, dbProperty.getTestRunParamValue().ToString());
                // The map is skipped when it is null or empty. Keys are applied in the map's
                // enumeration order, so overlapping keys depend on that order: with keys "AB" and
                // "A", the text "AB" gives the "AB" value if "AB" comes first, but the "A" value
                // followed by "B" if "A" comes first.
                if (dbProperty.getOtherParamsMap() != null && dbProperty.getOtherParamsMap().Count > 0)
                {
                    foreach (String key in dbProperty.getOtherParamsMap().Keys)
                    {
                        // A null value from the map makes String.Replace remove every occurrence
                        // of the key, because Replace treats a null replacement as empty.
                        dbProperty.getOtherParamsMap().TryGetValue(key, out string value);
                        query = query.Replace(key, value);
                    }
                }

                // The row limit is applied last, so it also replaces tokens brought in by the map
                // values above.
                query = query.Replace(DBConstants.ROWS_LIMIT, dbProperty.getLimit().ToString());
                DordatorLogger.Log(className, methodName, monType, statsType,
                    "Query = " + query);
            }
            catch (Exception exp)
            {
                // On an exception the method logs and returns the text as far as it got:
                // replacements made before the failure are kept, later ones are not.
                DordatorLogger.ErrorLog(className, methodName, monType, statsType,
                    "Exception in replacing arguments in query [" + query + "] - " + exp);
            }
            // The caller URL-encodes this result before storing it.
            return query;

        }
    }


}
