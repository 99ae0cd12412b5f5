/*
 * Holds the settings for one metric column: the source column id and destination id given at
 * construction, four arithmetic adjustments, type and size limits, conversion flags such as
 * hashing, MD5, encoding and decoding, and collections of replacement, skip, digest, mapping and
 * derived-metric values. Plain setters overwrite their field. The list and map setters instead add
 * one entry per call, so repeated calls build the collection up. Getters return the live
 * collections, so a caller that changes one changes this object.
 */
using System;
using System.Collections.Generic;

namespace DemoProg.code
{
    /// <summary>
    /// Nothing in this class applies the settings; other code reads them through the getters.
    /// isPublishMetric and getPublishMetric read the same flag.
    /// </summary>
    public class DBMetricInfo
    {
        /// <summary>
        /// Factor used by setMaxSize to turn kilobytes into bytes. It is 1000, not 1024, so 4 KB is
        /// stored as 4000.
        /// </summary>
        private const int KBToBytes = 1000;
        /// <summary>
        /// destID and columnID start at -1, but the only constructor always overwrites both with
        /// its arguments.
        /// </summary>
        private int destID = -1;
        private int columnID = -1;
        /// <summary>
        /// Each adjustment defaults to the neutral value of its operation: divide or multiply by 1,
        /// add or subtract 0. An unset adjustment therefore leaves a number as it was.
        /// </summary>
        private double divideBy = 1;
        private double multiplyBy = 1;
        private double addBy = 0;
        private double subtractBy = 0;
        /// <summary>
        /// description starts as null, while dataType, convertTo, prefixAppend, colKey and mergType
        /// start as empty strings. Readers of description must handle null.
        /// </summary>
        private String description = null;
        private String dataType = "";
        /// <summary>
        /// Kept in bytes, not kilobytes. It stays 0 until setMaxSize is called.
        /// </summary>
        private int maxSize = 0;
        private String convertTo = "";
        private bool publishMetric = true;
        private bool encode = false;
        private bool convertToHashCode = false;
        private bool convertToMD5 = false;
        private int convertToMD5Id = -1;
        private int hashCodeIndex = -1; // for convert to hashcode store index of column
        private String alternateVal = null;
        private String graphType = null;
        /// <summary>
        /// Starts empty. setReplaceBy appends one entry per call rather than replacing the list.
        /// </summary>
        private List<String> replaceBy = new List<string>();
        private String formula = null;
        private List<int> derivedMetricID = new List<int>();
        private String prefixAppend = "";
        private String colKey = "";
        private bool htmlDecode = false, decode = false;
        private bool convertDigest = false;
        /// <summary>
        /// Defaults to a question mark until setReplDigestChar changes it.
        /// </summary>
        private string replDigestChar = "?";
        private List<String> digestArr = new List<String>();
        private List<String> skipVal = new List<string>();
        private String mergType = "";
        /// <summary>
        /// Filled one pair at a time by setMappingMap, and each key can be added only once.
        /// </summary>
        private Dictionary<String, String> mappingMap = new Dictionary<String, String>();

        public DBMetricInfo(int columnID, int destID)
        {
            this.columnID = columnID;
            this.destID = destID;
        }

        public String getMergType()
        {
            return mergType;
        }

        public void setMergType(String mergType)
        {
            this.mergType = mergType;
        }

        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it are seen by every later
        /// reader.
        /// </summary>
        public List<String> getSkipVal()
        {
            return skipVal;
        }

        /// <summary>
        /// Adds one value per call, and nothing here removes entries. The same value passed twice
        /// appears twice.
        /// </summary>
        public void setSkipVal(String skipVal)
        {
            this.skipVal.Add(skipVal);
        }

        public Boolean isConvertToMD5()
        {
            return convertToMD5;
        }

        public void setConvertToMD5(Boolean convertToMD5)
        {
            this.convertToMD5 = convertToMD5;
        }

        public int getConvertToMD5Id()
        {
            return convertToMD5Id;
        }

        public void setConvertToMD5Id(int convertToMD5Id)
        {
            this.convertToMD5Id = convertToMD5Id;
        }

        public int getDestID()
        {
            return destID;
        }

        public void setDestID(int destID)
        {
            this.destID = destID;
        }

        public int getColumnID()
        {
            return columnID;
        }

        public void setColumnID(int columnID)
        {
            this.columnID = columnID;
        }

        public double getDivideBy()
        {
            return divideBy;
        }

        public void setDivideBy(double divideBy)
        {
            this.divideBy = divideBy;
        }

        public double getMultiplyBy()
        {
            return multiplyBy;
        }

        public void setMultiplyBy(double multiplyBy)
        {
            this.multiplyBy = multiplyBy;
        }

        public double getAddBy()
        {
            return addBy;
        }

        public void setAddBy(double addBy)
        {
            this.addBy = addBy;
        }

        public double getSubtractBy()
        {
            return subtractBy;
        }

        public void setSubtractBy(double subtractBy)
        {
            this.subtractBy = subtractBy;
        }

        public String getDescription()
        {
            return description;
        }

        public void setDescription(String description)
        {
            this.description = description;
        }

        public String getDataType()
        {
            return dataType;
        }

        public void setDataType(String dataType)
        {
            this.dataType = dataType;
        }

        /// <summary>
        /// Returns bytes: after setMaxSize(5) this returns 5000, not 5.
        /// </summary>
        public int getMaxSize()
        {
            return maxSize;
        }

        /**
         * Max Size can be set in kb
         * 
         * @param maxSize
         */
        public void setMaxSize(int maxSize)
        {
            // The argument is multiplied by 1000 before storing, so a later setMaxSize call
            // replaces the value rather than adding to it.
            this.maxSize = maxSize * KBToBytes;
        }

        public String getConvertTo()
        {
            return convertTo;
        }

        public void setConvertTo(String convertTo)
        {
            this.convertTo = convertTo;
        }

        public Boolean isPublishMetric()
        {
            return publishMetric;
        }

        public void setPublishMetric(Boolean publishMetric)
        {
            this.publishMetric = publishMetric;
        }

        /// <summary>
        /// Reads the same field as isPublishMetric, so both getters always return the same value.
        /// </summary>
        public Boolean getPublishMetric()
        {
            return publishMetric;
        }

        public Boolean isEncode()
        {
            return encode;
        }

        public void setEncode(Boolean encode)
        {
            this.encode = encode;
        }

        public Boolean isConvertToHashCode()
        {
            return convertToHashCode;
        }

        public void setConvertToHashCode(Boolean convertToHashCode)
        {
            this.convertToHashCode = convertToHashCode;
        }

        public int getHashCodeIndex()
        {
            return hashCodeIndex;
        }

        public void setHashCodeIndex(int hashCodeIndex)
        {
            this.hashCodeIndex = hashCodeIndex;
        }

        public String getAlternateVal()
        {
            return alternateVal;
        }

        public void setAlternateVal(String alternateVal)
        {
            this.alternateVal = alternateVal;
        }

        public String getGraphType()
        {
            return graphType;
        }

        public void setGraphType(String graphType)
        {
            this.graphType = graphType;
        }

        /// <summary>
        /// Returns the live list, so adding to it directly has the same effect as calling
        /// setReplaceBy.
        /// </summary>
        public List<String> getReplaceBy()
        {
            return replaceBy;
        }

        /// <summary>
        /// Appends rather than assigns: calling it twice leaves two entries, in call order.
        /// </summary>
        public void setReplaceBy(String replaceBy)
        {
            this.replaceBy.Add(replaceBy);
        }

        public String getFormula()
        {
            return formula;
        }

        public void setFormula(String formula)
        {
            this.formula = formula;
        }

        public List<int> getDerivedMetricID()
        {
            return derivedMetricID;
        }

        /// <summary>
        /// Appends one id per call, so calling it for each derived metric collects all of them in
        /// order.
        /// </summary>
        public void setDerivedMetricID(int derivedMetricID)
        {
            this.derivedMetricID.Add(derivedMetricID);
        }

        public String getPrefixAppend()
        {
            return prefixAppend;
        }

        public void setPrefixAppend(String prefixAppend)
        {
            this.prefixAppend = prefixAppend;
        }

        public String getColKey()
        {
            return colKey;
        }

        public void setColKey(String colKey)
        {
            this.colKey = colKey;
        }

        public Boolean isConvertDigest()
        {
            return convertDigest;
        }

        public void setConvertDigest(Boolean convertDigest)
        {
            this.convertDigest = convertDigest;
        }

        public List<String> getDigestArr()
        {
            return digestArr;
        }

        /// <summary>
        /// Appends one digest string per call. getDigestArr returns the accumulated list.
        /// </summary>
        public void setDigestArr(String digest)
        {
            digestArr.Add(digest);
        }

        public String getReplDigestChar()
        {
            return replDigestChar;
        }

        public void setReplDigestChar(String replDigestChar)
        {
            this.replDigestChar = replDigestChar;
        }

        public void setDecode(bool decode)
        {
            this.decode = decode;
        }

        public bool getDecode()
        {
            return decode;
        }

        public void setHtmlDecode(bool htmlDecode)
        {
            this.htmlDecode = htmlDecode;
        }

        public bool getHtmlDecode()
        {
            return htmlDecode;
        }

        public Dictionary<String, String> getMappingMap()
        {
            return mappingMap;
        }

        /// <summary>
        /// Uses Dictionary.Add, so passing a key that is already present throws ArgumentException
        /// and keeps the earlier value.
        /// </summary>
        public void setMappingMap(String key, String val)
        {
            mappingMap.Add(key, val);
        }

        override
        public String ToString()
        {
            // The list fields are concatenated directly. List<T> does not override ToString, so
            // they print as their type name rather than their contents. The mapping map is shown
            // only by its entry count.
            return "DBMetricInfo [destID=" + destID + ", columnID=" + columnID + ", divideBy=" + divideBy + ", multiplyBy="
                    + multiplyBy + ", addBy=" + addBy + ", subtractBy=" + subtractBy + ", description=" + description
                    + ", dataType=" + dataType + ", maxSize=" + maxSize + ", convertTo=" + convertTo + ", publishMetric="
                    + publishMetric + ", encode=" + encode + ", convertToHashCode=" + convertToHashCode
                    + ", convertToMD5=" + convertToMD5 + ", convertToMD5Id=" + convertToMD5Id + ", hashCodeIndex="
                    + hashCodeIndex + ", alternateVal=" + alternateVal + ", graphType=" + graphType + ", replaceBy="
                    + replaceBy + ", formula=" + formula + ", derivedMetricID=" + derivedMetricID + ", prefixAppend="
                    + prefixAppend  + ", colKey=" + colKey + ", convertDigest="+ convertDigest
                    + ", replDigestChar=" + replDigestChar + ", digestArr=" + digestArr
                    +", skipVal=" + skipVal + ", decode=" + decode+", htmlDecode = "+htmlDecode+", mappingMap size = "+mappingMap.Count+"]";
        }
    }
}
