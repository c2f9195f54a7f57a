/*
 * Holds counts, codes, marks and URLs per item; AscOtherInfo sorts them ascending by tCount, and
 * TopicInfo adds an XML element.
 */
using System;
using System.Collections;

namespace QuaviZa
{
    public class OtherInfo
    {
        public int tCount;
        public string tCode;
        public string tMark;
        public string tUrl;
        public string tXTCode;
    }

    public class AscOtherInfo : IComparer
    {
        //自定义大小比较器
        public int Compare(Object x, Object y)
        {
            // Both arguments are cast, so sorting a list holding other types throws
            // InvalidCastException.
            return Comparer.Default.Compare(((OtherInfo)x).tCount, ((OtherInfo)y).tCount);
        }
    }
}

namespace QuaviZa.Entity
{
    //题型信息：OtherInfo加上题型对应的xml节点
    public class TopicInfo : OtherInfo
    {
        public System.Xml.XmlElement tXml;
    }

    //按tCount升序比较
    public class AscTopicInfo : AscOtherInfo
    {
    }
}
