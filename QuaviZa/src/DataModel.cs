using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace QuaviZa
{
    //alias_list
    public class AliasList
    {
        //服务器地址
        public string ip;

        //标签
        public List<AliasModel> alias;             //别称cate
    }
    //别称
    public class AliasModel
    {
        /// <summary>
        /// Display name of a question type alias, e.g. single choice.
        /// </summary>
        public string aliasName;             //单选题…
        public string code;                  //分类题型编码
        public int questionType;           //题型
    }
    //question
    public class QuestionInfo
    {
        public string qt_seq;                   //序号qt_seq
        public string id;                       //试题ID id
        public string cate;                     //试题分类 cate
        public string score;                    //试题分值 score
        public string difficulty;               //难易度       difficulty
        public string analysis;                 //试题解析 analysis
        public string characteristic;   　      //试题特点   characteristic
        /// <summary>
        /// The parent question ID; per the comment, 0 marks a top-level question.
        /// </summary>
        public string parentID;                 //父试题ID   parentID 0
        public string savePath;                 //保存路径
        public string txtUrl;                   //对应子节点的XmlUrl
        /// <summary>
        /// Untyped lists; the element types are given only by the field comments, so casts are
        /// checked only at run time.
        /// </summary>
        public ArrayList alistOption;           //options： bean的序列
        public ArrayList alistAnswer;           //answers:  bean的序列
        public ArrayList alistChildren;           //children:  bean的序列
        public string alias_code;               //别称编码
    }
    //选项
    public class QuestionOption
    {
        public string con_prior;        //选项顺序 con_prior
        public string txtUrl;           //对应子节点的XmlUrl
    }
    //答案
    public class QuestionAnswer
    {
        public string con_prior;     //选项顺序 con_prior
        public string txtUrl;        //对应子节点的XmlUrl
        public string txtContent;    //答案选项的内容
    }
    //答案按内容升序比较
    public class AscQuestionAnswer : IComparer
    {
        /// <summary>
        /// Orders answers by txtContent using culture-sensitive string comparison; a null
        /// txtContent in x throws, and a non-QuestionAnswer item throws on the cast.
        /// </summary>
        public int Compare(object x, object y)
        {
            return ((QuestionAnswer)x).txtContent.CompareTo(((QuestionAnswer)y).txtContent);
        }
    }
    //小题
    public class QuestionChildren
    {
        public string childrenID;   //小题 id
    }

    public class ReferAnswerInfo
    {
        public int findNumber;                   
        public string findCodeEn;
        public string findCodeCn;
    }



    public class ReferAnswerSubjectInfo
    {
        /// <summary>
        /// Number of questions in the reference answer after duplicates are removed.
        /// </summary>
        public int tCount;                       //参考答案去重后的总题数
        public string tCode;                       //试卷ID id
        public string tMark;                      //tMark
        public string tUrl;                        //对应子节点的XmlUrl
        public string tEnCode;
        public string tCnCode;
        /// <summary>
        /// The XML node that the reference answer was taken from.
        /// </summary>
        public XmlElement tXml;                   //xml子节点
        public string tPath;
        public ArrayList alistChildren;           //children:  bean的序列
    }

    //题目Word主体部分的信息：参考答案信息加上题型
    public class SubjectInfo : ReferAnswerSubjectInfo
    {
        public string tTopic;                     //题型
    }

}
