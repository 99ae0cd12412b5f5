/*
 * Collects query setup in two lists, DBMetricInfo and DBVersionInfo entries, appended in call
 * order by the Add methods and shared by reference through the getters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DemoProg.code
{
    public class DBQueryConfiguration
    {
        private String className = "DBQueryConfiguration";
        private  List<DBMetricInfo> metricMetaInfo = new List<DBMetricInfo>();
		private List<DBVersionInfo> versionWiseQueryInfo = new List<DBVersionInfo>();
		
		public List<DBMetricInfo>  getMetricMetaDataList(){
            return metricMetaInfo;
        }

        public void AddMetricMetaData(DBMetricInfo metricMetaInfo){
            this.metricMetaInfo.Add(metricMetaInfo);
        }

        public List<DBVersionInfo> getVersionWiseQueryInfo(){
            return versionWiseQueryInfo;
        }

        public void AddVersionWiseQueryInfo(DBVersionInfo versionWiseQueryInfo){
            this.versionWiseQueryInfo.Add(versionWiseQueryInfo);
        }

        /// <summary>
        /// Lower-case toString does not override object.ToString, so ordinary string conversion
        /// prints the type name and only this call gives the counts.
        /// </summary>
        public String toString(){
            return className + " : [verionWiseQueryInfo Count = " + versionWiseQueryInfo.Count.ToString() + ", metricMetaDataList Count = " + metricMetaInfo.Count.ToString() + "]";
        }
    }
}
