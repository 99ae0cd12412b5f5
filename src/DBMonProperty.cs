/*
 * Holds the settings of one database monitor: connection values in single and array forms,
 * credentials, TLS stores, queries, timing and output options. Most of them sit behind get/set
 * pairs that store or return the value unchanged. Only getQueryDelayInSec and getThreshold convert
 * a value when it is read. getDatabaseURL builds a connection string by filling the placeholders
 * in the databaseUrl template from host, port, database, sid, the token and the extra parameter
 * map. Nothing here validates values or keeps related fields in step, so callers must update pairs
 * such as interval and intervalInSec themselves.
 */
using System;
using System.Collections.Generic;

namespace DemoProg.code
{
    public class DBMonProperty
    {
        /// <summary>
        /// Source name passed to the logger in getDatabaseURL and printed first by ToString.
        /// </summary>
        private string className = "DBMonProperty";
        /// <summary>
        /// Private and constant, and read in this class only by ToString, which prints it.
        /// </summary>
        private const int KBToBytes = 1000;

        /// <summary>
        /// tier, server and tierServer are stored independently; setTierServer keeps its argument
        /// as given and nothing here combines tier and server into it.
        /// </summary>
        private string tier;
        private string server;
        private string tierServer;
        /// <summary>
        /// Starts empty, so getDatabaseURL returns an empty string until setDatabaseUrl supplies a
        /// template.
        /// </summary>
        private string databaseUrl = "";
        /// <summary>
        /// Defaults to an empty string, like port, sid and database, so an unset value removes its
        /// placeholder from the built URL instead of leaving the placeholder text in it.
        /// </summary>
        private string host = "";
        /// <summary>
        /// The array forms are kept apart from their single-value fields: getDatabaseURL reads only
        /// host, port, sid and database, and the array getters return the stored array itself, so a
        /// caller that edits its elements changes this object.
        /// </summary>
        private string[] hostArr = null;
        private string port = "";
        private string[] portArr = null;
        private string sid = "";
        private string[] sidArr = null;
        private string userName = "";
        private string[] userNameArr = null;
        private string password = "";
        private string[] passwordArr = null;
        private string monitorConfigRequest;
        private string statsType = "";
        /// <summary>
        /// monType and statsType are passed to both log calls in getDatabaseURL along with the
        /// class and method names.
        /// </summary>
        private string monType = "";
        private string database = "";
        /// <summary>
        /// Starts as an empty list; getDatabaseList returns this same instance and setDatabaseList
        /// swaps the reference, so callers share the list and a null passed to the setter is stored
        /// as is.
        /// </summary>
        private List<string> databaseList = new List<string>();
        private bool databaseFlag = false;
        private string timeZone;
        /// <summary>
        /// Only a flag: getPassword returns the stored text whether or not it is set, and nothing
        /// in this class decrypts it.
        /// </summary>
        private bool isPasswordEncrypted = false;
        private string sslType;
        private string trustStore;
        private string trustStorePassword;
        private string keystore;
        private string keystorePassword;

        private bool runAsAsync = false;
        private int retryCount = 60;
        /// <summary>
        /// Null until set; the getter returns the array the caller passed in, not a copy.
        /// </summary>
        private string[] realTimeGraphList = null;
        private int dataSize = 0;

        /// <summary>
        /// Kept in the unit it was set in; getThreshold multiplies by 1000 when read, while
        /// ToString prints the raw stored value.
        /// </summary>
        private long threshold = 0;
        private long delayInterval;

        //Other Variables
        private string serverName = null;
        private long version = 0;
        private long interval = 60000;  // 60s
        private string type = "";

        private string query = null;
        private string query2 = null;

        private bool encodeDataStatus = false;

        private bool isQueryPlanEnable = true;

        private string connectionType = "1";
        private string[] connectionTypeArr = null;

        private string vectorPrefix = "";
        private string serverNameFormat = "vectorPrefix";

        private int maxVecPersistsCount = 5;
        private string SAJsonFilePath;
        private string SATokenFilePath;
        /// <summary>
        /// Substituted for $TOKEN by getDatabaseURL only when it is non-null; otherwise the
        /// placeholder stays in the URL.
        /// </summary>
        private string SAToken;

        private string seperator = "_@@##@@_";
        private long vecCleanUpTime = -1;

        private int prevMapDataInc = 10;
        private long execMaxStatTime = 86400000;
        private long maxStatmts = 5000;
        private long qualatraEpocDiff = 0L;

        /// <summary>
        /// Independent of interval: setting one never changes the other, so after construction with
        /// 60000 this still reads 10 until setIntervalInSec is called.
        /// </summary>
        private int intervalInSec = 10;

        /// <summary>
        /// Plain storage for currTime and prevTime; neither setter updates the other, so a caller
        /// that moves to the next sample must copy currTime into prevTime itself.
        /// </summary>
        private long currTime = 0;
        private long prevTime = 0;

        private int serverDestinationId = -1;

        private int limit;

        private bool extendedVer = false;

        /// <summary>
        /// Extra placeholder-to-value pairs for getDatabaseURL, where each key is matched as
        /// literal text in the template; getOtherParamsMap hands out this same dictionary.
        /// </summary>
        private Dictionary<string, string> otherParamsMap = new Dictionary<string, string>();

        private bool disableDeleteVector = false;

        private bool isDbConnEverySample = false;

        private int testRunParamValue = 0;

        /// <summary>
        /// Kept in milliseconds; getQueryDelayInSec derives whole seconds from it.
        /// </summary>
        private long queryDelayInMS = 0;

        // Connection Timeout and Read Timeout (Query timeout)
        private long connectTimeout = 60L;
        /// <summary>
        /// Both timeouts default to 60; this class only stores them and applies neither.
        /// </summary>
        private long readTimeout = 60L;

        /// <param name="interval">Collection interval</param>
        public DBMonProperty(long interval)
        {
            // Field initializers have already run, so this replaces the 60000 default; every other
            // field keeps its declared default until its setter is called.
            this.interval = interval;
        }

        public long getQueryDelayInSec()
        {
            // Integer division truncates toward zero: 2500 ms gives 2, and 999 ms gives 0.
            long delayInSecs = queryDelayInMS / 1000;
            // Negative delays clamp to 0: -3000 ms gives -3 here, and 0 is returned.
            if (delayInSecs > 0)
                return delayInSecs;
            else
                return 0;
        }

        public long getQueryDelayInMS()
        {
            return queryDelayInMS;
        }

        public void setQueryDelayInMS(long queryDelayInMS)
        {
            this.queryDelayInMS = queryDelayInMS;
        }

        public int getTestRunParamValue()
        {
            return testRunParamValue;
        }

        public void setTestRunParamValue(int testRunParamValue)
        {
            this.testRunParamValue = testRunParamValue;
        }

        public long getCurrTime()
        {
            return currTime;
        }

        public void setCurrTime(long currTime)
        {
            this.currTime = currTime;
        }

        public long getPrevTime()
        {
            return prevTime;
        }

        public void setPrevTime(long prevTime)
        {
            this.prevTime = prevTime;
        }

        public long getQualatraEpocDiff()
        {
            return qualatraEpocDiff;
        }

        public void setQualatraEpocDiff(long qualatraEpocDiff)
        {
            this.qualatraEpocDiff = qualatraEpocDiff;
        }

        public string getSAJsonFilePath()
        {
            return SAJsonFilePath;
        }

        public void setSAJsonFilePath(string sAJsonFilePath)
        {
            SAJsonFilePath = sAJsonFilePath;
        }

        public string getSATokenFilePath()
        {
            return SATokenFilePath;
        }

        public void setSATokenFilePath(string sATokenFilePath)
        {
            SATokenFilePath = sATokenFilePath;
        }

        public Dictionary<string, string> getOtherParamsMap()
        {
            return otherParamsMap;
        }

        /// <summary>
        /// Adds one pair with Dictionary.Add, so a key already present throws ArgumentException and
        /// a null key throws ArgumentNullException; the dictionary overload replaces the whole map
        /// instead.
        /// </summary>
        public void setOtherParamsMap(string key, string val)
        {
            otherParamsMap.Add(key, val);
        }

        public long getDelayInterval()
        {
            return delayInterval;
        }

        public void setDelayInterval(long delayInterval)
        {
            this.delayInterval = delayInterval;
        }

        public string getTimeZone()
        {
            return timeZone;
        }

        public void setTimeZone(string timeZone)
        {
            this.timeZone = timeZone;
        }

        public string getSslType()
        {
            return sslType;
        }

        public void setSslType(string sslType)
        {
            this.sslType = sslType;
        }

        public string getTrustStore()
        {
            return trustStore;
        }

        public void setTrustStore(string trustStore)
        {
            this.trustStore = trustStore;
        }

        public string getTrustStorePassword()
        {
            return trustStorePassword;
        }

        public void setTrustStorePassword(string trustStorePassword)
        {
            this.trustStorePassword = trustStorePassword;
        }

        public string getKeystore()
        {
            return keystore;
        }

        public void setKeystore(string keystore)
        {
            this.keystore = keystore;
        }

        public string getKeystorePassword()
        {
            return keystorePassword;
        }

        public void setKeystorePassword(string keystorePassword)
        {
            this.keystorePassword = keystorePassword;
        }

        public bool getDbConnEverySample()
        {
            return isDbConnEverySample;
        }

        public void setDbConnEverySample(bool isDbConnEverySample)
        {
            this.isDbConnEverySample = isDbConnEverySample;
        }

        public bool isDisableDeleteVector()
        {
            return disableDeleteVector;
        }

        public void setDisableDeleteVector(bool disableDeleteVector)
        {
            this.disableDeleteVector = disableDeleteVector;
        }

        public void setTierServer(string tierServer)
        {
            this.tierServer = tierServer;
        }

        public String getTierServer()
        {
            return tierServer;
        }

        public String getTier()
        {
            return tier;
        }

        public void setTier(String tier)
        {
            this.tier = tier;
        }

        public String getServer()
        {
            return server;
        }

        public void setServer(String server)
        {
            this.server = server;
        }

        public int getServerDestinationId()
        {
            return serverDestinationId;
        }

        public void setServerDestinationId(int serverDestinationId)
        {
            this.serverDestinationId = serverDestinationId;
        }

        public int getMaxVecPersistsCount()
        {
            return maxVecPersistsCount;
        }

        public void setMaxVecPersistsCount(int maxVecPersistsCount)
        {
            this.maxVecPersistsCount = maxVecPersistsCount;
        }

        public long getVersion()
        {
            return version;
        }

        public void setVersion(long version)
        {
            this.version = version;
        }

        public String getVectorPrefix()
        {
            return vectorPrefix;
        }

        public void setVectorPrefix(String vectorPrefix)
        {
            this.vectorPrefix = vectorPrefix;
        }

        public String getServerNameFormat()
        {
            return serverNameFormat;
        }

        public void setServerNameFormat(String serverNameFormat)
        {
            this.serverNameFormat = serverNameFormat;
        }

        public void setRealTimeGraphList(String[] realTimeGraphList)
        {
            this.realTimeGraphList = realTimeGraphList;
        }

        public String[] getRealTimeGraphList()
        {
            return realTimeGraphList;
        }

        public int getDataSize()
        {
            return dataSize;
        }

        public void setDataSize(int dataSize)
        {
            this.dataSize = dataSize;
        }

        public long getThreshold()
        {
            // Example: after setThreshold(5) this returns 5000, while the stored field stays 5.
            return threshold * 1000; //value is sent in s
        }

        public void setThreshold(long threshold)
        {
            this.threshold = threshold;
        }

        public bool isEncodeDataStatus()
        {
            return encodeDataStatus;
        }

        public void setEncodeDataStatus(bool encodeDataStatus)
        {
            this.encodeDataStatus = encodeDataStatus;
        }

        public String getDatabase()
        {
            return database;
        }

        public void setDatabase(String database)
        {
            this.database = database;
        }

        public List<String> getDatabaseList()
        {
            return databaseList;
        }

        public void setDatabaseList(List<String> databaseList)
        {
            this.databaseList = databaseList;
        }

        public bool isDatabaseFlag()
        {
            return databaseFlag;
        }

        public void setDatabaseFlag(bool databaseFlag)
        {
            this.databaseFlag = databaseFlag;
        }

        public String getMonType()
        {
            return monType;
        }

        public void setMonType(String monType)
        {
            this.monType = monType;
        }

        public String getType()
        {
            return type;
        }

        public void setType(String type)
        {
            this.type = type;
        }

        public String getQuery()
        {
            return query;
        }

        public void setQuery(String query)
        {
            this.query = query;
        }

        public bool getQueryPlanEnable()
        {
            return isQueryPlanEnable;
        }

        public void setQueryPlanEnable(bool isQueryPlanEnable)
        {
            this.isQueryPlanEnable = isQueryPlanEnable;
        }

        public void setServerName(String serverName)
        {
            this.serverName = serverName;
        }

        public String getServerName()
        {
            return serverName;
        }

        public void setIsPasswordEncrypted(bool isPasswordEncrypted)
        {
            this.isPasswordEncrypted = isPasswordEncrypted;
        }

        public bool getIsPasswordEncrypted()
        {
            return isPasswordEncrypted;
        }

        public void setIsRunAsAsync(bool runAsAsync)
        {
            this.runAsAsync = runAsAsync;
        }

        public bool isRunAsAsync()
        {
            return runAsAsync;
        }

        public void setRetryCount(int retryCount)
        {
            this.retryCount = retryCount;
        }

        public int getRetryCount()
        {
            return retryCount;
        }

        public String getHost()
        {
            return host;
        }

        public void setHost(String host)
        {
            this.host = host;
        }

        public String getPort()
        {
            return port;
        }

        public void setPort(String port)
        {
            this.port = port;
        }

        public String getUserName()
        {
            return userName;
        }

        public void setUserName(String userName)
        {
            this.userName = userName;
        }

        public String getPassword()
        {
            return password;
        }

        public void setPassword(String password)
        {
            this.password = password;
        }

        public long getInterval()
        {
            return interval;
        }

        public void setInterval(long interval)
        {
            this.interval = interval;
        }

        ///DB Type
        public String getStatsType()
        {
            return statsType;
        }

        public void setStatsType(String statsType)
        {
            this.statsType = statsType;
        }

        public String getConnectionType()
        {
            return connectionType;
        }

        public void setConnectionType(String connectionType)
        {
            this.connectionType = connectionType;
        }

        public int getPrevMapDataInc()
        {
            return prevMapDataInc;
        }

        public void setPrevMapDataInc(int prevMapDataInc)
        {
            this.prevMapDataInc = prevMapDataInc;
        }

        public long getExecMaxStatTime()
        {
            return execMaxStatTime;
        }

        public void setExecMaxStatTime(long execMaxStatTime)
        {
            this.execMaxStatTime = execMaxStatTime;
        }

        public long getMaxStatmts()
        {
            return maxStatmts;
        }

        public void setMaxStatmts(long maxStatmts)
        {
            this.maxStatmts = maxStatmts;
        }

        public String getSeperator()
        {
            return seperator;
        }

        public void setSeperator(String seperator)
        {
            this.seperator = seperator;
        }

        public long getVecCleanUpTime()
        {
            return vecCleanUpTime;
        }

        public void setVecCleanUpTime(long vecCleanUpTime)
        {
            this.vecCleanUpTime = vecCleanUpTime;
        }

        public int getIntervalInSec()
        {
            return intervalInSec;
        }

        public void setIntervalInSec(int intervalInSec)
        {
            this.intervalInSec = intervalInSec;
        }

        public String getQuery2()
        {
            return query2;
        }

        public void setQuery2(String query2)
        {
            this.query2 = query2;
        }

        public String getSid()
        {
            return sid;
        }

        public void setSid(String sid)
        {
            this.sid = sid;
        }

        public String getMonitorConfigRequest()
        {
            return monitorConfigRequest;
        }

        public void setMonitorConfigRequest(String monitorConfigRequest)
        {
            this.monitorConfigRequest = monitorConfigRequest;
        }

        public bool isExtendedVer()
        {
            return extendedVer;
        }

        public void setExtendedVer(bool extendedVer)
        {
            this.extendedVer = extendedVer;
        }

        /// <summary>
        /// Returns the raw template with its placeholders; getDatabaseURL, spelled with a capital
        /// URL, returns the filled-in string.
        /// </summary>
        public String getDatabaseUrl()
        {
            return databaseUrl;
        }

        public void setDatabaseUrl(String databaseUrl)
        {
            this.databaseUrl = databaseUrl;
        }

        /// <summary>
        /// Replaces the map reference; later single-pair adds go into this new dictionary, and
        /// getDatabaseURL reads whichever map is current.
        /// </summary>
        public void setOtherParamsMap(Dictionary<string, string> otherParamsMap)
        {
            this.otherParamsMap = otherParamsMap;
        }

        public long getConnectTimeout()
        {
            return this.connectTimeout;
        }

        public void setConnectTimeout(long connectTimeout)
        {
            this.connectTimeout = connectTimeout;
        }

        public long getReadTimeout()
        {
            return this.readTimeout;
        }

        public void setReadTimeout(long readTimeout)
        {
            this.readTimeout = readTimeout;
        }

        //Replacement Methods
        public String getDatabaseURL() //Helper method to add replace host, port and dbname in url
        {
            string methodName = "getDatabaseURL";

            // The URL is built anew from the databaseUrl template on every call, which keeps its
            // placeholders, so a changed host, port or token is applied the next time.
            String url = databaseUrl;
            // A null template makes the first Replace throw, and the catch then returns null. A
            // null replacement value removes its placeholder, since string.Replace treats a null
            // new value as empty.
            try
            {
                //Generic
                url = url.Replace("${Server}", host);
                // Example: the template "host=${Server};port=${Port}" with host "db1" and port
                // "4000" becomes "host=db1;port=4000".
                url = url.Replace("${Port}", port);

                // Each placeholder is replaced at every occurrence, but only on an exact,
                // case-sensitive ordinal match, so "${dbname}" would be left in place.
                url = url.Replace("${dbName}", database);

                //Oracle Specific
                url = url.Replace("${Sid}", sid);

                //Replace Token
                if (SAToken != null)
                    url = url.Replace("$TOKEN", SAToken);

                // Map keys are applied after the built-in placeholders. A key can therefore match
                // text that an earlier value introduced, and a key equal to a built-in placeholder
                // finds nothing left to replace.
                if (otherParamsMap.Count > 0)
                {
                    string value = null;
                    // Example: with the pair "${Schema}" to "sales", the template
                    // "schema=${Schema}" becomes "schema=sales".
                    foreach (String key in otherParamsMap.Keys)
                    {
                        // The key comes from Keys, so TryGetValue finds it; a null value then
                        // removes the key text from the URL.
                        otherParamsMap.TryGetValue(key, out value);
                        url = url.Replace(key, value);
                    }
                }

                // Reached only when every replacement has succeeded.
                DordatorLogger.Log(this.className, methodName, this.monType, this.statsType, "Parsed!!!!");

                return url;
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, and url keeps whatever replacements
                // finished before it. For example, with a null otherParamsMap, the host, port,
                // database, sid and token are already filled in.
                DordatorLogger.ErrorLog(this.className, methodName, this.monType, this.statsType, "Exception - " + ex.Message);
            }
            // Callers get a possibly partial string with no error signal except the error log.
            return url;
        }

        public String getSAToken()
        {
            return SAToken;
        }

        public void setSAToken(string sAToken)
        {
            SAToken = sAToken;
        }

        public String[] getHostArr()
        {
            return hostArr;
        }

        public void setHostArr(String[] hostArr)
        {
            this.hostArr = hostArr;
        }

        public String[] getSidArr()
        {
            return sidArr;
        }

        public void setSidArr(String[] sidArr)
        {
            this.sidArr = sidArr;
        }

        public String[] getPortArr()
        {
            return portArr;
        }

        public void setPortArr(String[] portArr)
        {
            this.portArr = portArr;
        }

        public String[] getUserNameArr()
        {
            return userNameArr;
        }

        public void setUserNameArr(String[] userNameArr)
        {
            this.userNameArr = userNameArr;
        }

        public String[] getPasswordArr()
        {
            return passwordArr;
        }

        public void setPasswordArr(String[] passwordArr)
        {
            this.passwordArr = passwordArr;
        }

        public String[] getConnectionTypeArr()
        {
            return connectionTypeArr;
        }

        public void setConnectionTypeArr(String[] connectionTypeArr)
        {
            this.connectionTypeArr = connectionTypeArr;
        }

        public int getLimit()
        {
            return limit;
        }

        public void setLimit(int limit)
        {
            this.limit = limit;
        }

        /// <summary>
        /// Concatenation turns null string fields into nothing and booleans into True or False, so
        /// an unset tier and an empty one print the same.
        /// </summary>
        public override string ToString()
        {
            // Array fields are printed as their length, not their contents. An unset array prints
            // as empty. String fields are printed in full, but the passwords and the token are
            // masked. The dictionary prints as its type name.
            return "DBMonProperty [className=" + className + ", databaseUrl=" + databaseUrl + ", host=" + host + ", hostArr="
                    + (hostArr == null ? "" : hostArr.Length.ToString()) + ", sid=" + sid + ", sidArr=" + (sidArr == null ? "" : sidArr.Length.ToString())
                    + ", port=" + port + ", portArr=" + (portArr == null ? "" : portArr.Length.ToString()) + ", userName=" + userName
                    + ", userNameArr=" + (userNameArr == null ? "" : userNameArr.Length.ToString()) + ", password=****, passwordArr="
                    + (passwordArr == null ? "" : passwordArr.Length.ToString()) + ", statsType=" + statsType + ", monType=" + monType
                    + ", database=" + database + ", isPasswordEncrypted=" + isPasswordEncrypted + ", realTimeGraphList=" + (realTimeGraphList == null ? "" : realTimeGraphList.Length.ToString()) + ", connectionType=" + connectionType
                    + ", connectionTypeArr=" + (connectionTypeArr == null ? "" : connectionTypeArr.Length.ToString()) + ", KBToBytes=" + KBToBytes + ", dataSize=" + dataSize + ", serverName=" + serverName
                    + ", version=" + version + ", intervalInSec=" + intervalInSec + ", interval=" + interval + ", query=" + query + ", query2=" + query2 + ", encodeDataStatus=" + encodeDataStatus + ", serverNameFormat="
                    + serverNameFormat + ", vectorPrefix=" + vectorPrefix + ", seperator=" + seperator + ", vecCleanUpTime=" + vecCleanUpTime
                    + ", prevMapDataInc=" + prevMapDataInc + ", execMaxStatTime=" + execMaxStatTime + ", maxStatmts=" + maxStatmts + ", tier=" + tier + ", server=" + server
                    + ", tierServer=" + tierServer + ", monitorConfigRequest=" + monitorConfigRequest + ", extendedVer=" + extendedVer
                    + ", disableDeleteVector=" + disableDeleteVector + ", isDbConnEverySample=" + isDbConnEverySample + ", timeZone=" + timeZone + ", sslType=" + sslType
                    + ", trustStore=" + trustStore + ", trustStorePassword=****, keystore=" + keystore + ", keystorePassword=****"
                    + ", delayInterval=" + delayInterval + ", SAJsonFilePath=" + SAJsonFilePath + ", SATokenFilePath=" + SATokenFilePath
                    + ", SAToken=****, otherParamsMap=" + otherParamsMap + ", qualatraEpocDiff=" + qualatraEpocDiff + ", currTime=" + currTime + ", prevTime=" + prevTime
                    + ", testRunParamValue=" + testRunParamValue + ", queryDelayInMS=" + queryDelayInMS + ", limit=" + limit + ", databaseFlag=" + databaseFlag
                    + ", isQueryPlanEnable=" + isQueryPlanEnable + ", connectTimeout=" + connectTimeout + ", readTimeout=" + readTimeout + ", threshold=" + threshold + ", runAsAsync=" + runAsAsync + "]";
        }

        //End of replacement methods
    }
}
