/*
 * Holds one version entry as private fields behind get/set pairs, with no checks: each setter
 * stores exactly what it is given, including null. The version bounds start at "0", the other
 * strings at null and all three flags at false. The query list can only grow, through
 * setMultipleQueryList, and has no getter here, so outside code sees it only as a count in
 * ToString.
 */
using System;
using System.Collections.Generic;

namespace DemoProg.code
{
    /// <summary>
    /// One "Version" entry of a query: the version range it fits and the query text to run for
    /// it; the executor reads these to pick the query for the server's version.
    /// </summary>
    public class DBVersionInfo
    {
        /// <summary>
        /// "0" formats to 0, so an entry without min or max fits any version.
        /// </summary>
        private String minVer = "0";
        private String maxVer = "0";
        /// <summary>
        /// Stays null until setQuery is called, so readers of getQuery must allow for null.
        /// </summary>
        private String query = null;
        private String firstTimeQuery = null;
        private String replaceBy = null;
        private bool executeOnce = false;
        private bool databaseQuery = false;
        private bool executeEveryTime = false;
        /// <summary>
        /// Built with the object, so the list itself is never null even when no queries are added.
        /// </summary>
        private List<String> multipleQueryList = new List<String>();

        public String getMinVer()
        {
            return minVer;
        }

        /// <summary>
        /// Takes any string as given; nothing here checks that it parses as a version or that it is
        /// not above maxVer.
        /// </summary>
        public void setMinVer(String minVer)
        {
            this.minVer = minVer;
        }

        public String getMaxVer()
        {
            return maxVer;
        }

        public void setMaxVer(String maxVer)
        {
            this.maxVer = maxVer;
        }

        public String getQuery()
        {
            return query;
        }

        public void setQuery(String query)
        {
            this.query = query;
        }

        public String getFirstTimeQuery()
        {
            return firstTimeQuery;
        }

        public void setFirstTimeQuery(String firstTimeQuery)
        {
            this.firstTimeQuery = firstTimeQuery;
        }

        public String getReplaceBy()
        {
            return replaceBy;
        }

        public void setReplaceBy(String replaceBy)
        {
            this.replaceBy = replaceBy;
        }

        public bool getExecuteOnce()
        {
            return executeOnce;
        }

        public void setExecuteOnce(bool executeOnce)
        {
            this.executeOnce = executeOnce;
        }

        public bool isDatabaseQuery()
        {
            return databaseQuery;
        }

        public void setDatabaseQuery(bool databaseQuery)
        {
            this.databaseQuery = databaseQuery;
        }

        public bool getExecuteEveryTime()
        {
            return executeEveryTime;
        }

        public void setExecuteEveryTime(bool executeEveryTime)
        {
            this.executeEveryTime = executeEveryTime;
        }

        /// <summary>
        /// Appends one query per call, in call order.
        /// </summary>
        public void setMultipleQueryList(String query)
        {
            // Null and duplicate queries are stored as given, and each call adds one more item, so
            // calling twice with "A" leaves a count of 2.
            multipleQueryList.Add(query);
        }

        override
        public String ToString()
        {
            // C# concatenation renders a null string field as empty text, so an unset query shows
            // as "query=,". Bools print as True or False, and the list appears only as its Count.
            return "DBVersionInfo [minVer=" + minVer + ", maxVer=" + maxVer + ", query=" + query + ", firstTimeQuery="
                    + firstTimeQuery + ", replaceBy=" + replaceBy + ", executeOnce=" + executeOnce + ", databaseQuery="
                    + databaseQuery + ", executeEveryTime=" + executeEveryTime + ", multipleQueryList size = "
                    + multipleQueryList.Count + "]";
        }
    }
}
