/*
 * Writes audit rows to a system log table through the shared database helper from DBCacheTools.
 * The public Log overloads differ only in how much they work out themselves: one infers the
 * operation type and the text from an entity, one takes the type and builds the text, and two take
 * both ready-made. Each overload ends in WriteToDB, which fills a TB_SystemLog entity and inserts
 * it. The operation type and the text are read from the entity's public properties through
 * reflection.
 */
using System;
using System.Reflection;
using Us.Core.Entity;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class DBLogTools
    {
        /// <summary>
        /// 写入日志到数据库中
        /// </summary>
        /// <param name="Func">功能模块</param>
        /// <param name="sTitle">标题</param>
        /// <param name="entity">实体：系统自动生成日志内容和操作类型：addnew/修改/删除</param>
        /// <param name="pPage">页面参数，获取 UserID与OID</param>
        public static void Log(FuncMVC Func,string sTitle, object entity, PaginationPage pPage, bool isRemoveLeftOne=true)
        {
            // The operation type is inferred from which ID and user fields on the entity are
            // filled, as ToOprType describes.
            OprType oprType = ToOprType(entity);
            string sInfo = ToLogInfo(entity, isRemoveLeftOne);
            WriteToDB(Func, oprType, sTitle, sInfo, pPage.sMVCUserID, pPage.sMVCOID);
        }

        /// <summary>
        /// 写入日志到数据库中
        /// </summary>
        /// <param name="Func">功能模块</param>
        /// <param name="oOprType">日志类型</param>
        /// <param name="sTitle">标题：系统自动生成日志内容</param>
        /// <param name="entity">实体：系统自动生成日志内容</param>
        /// <param name="pPage">页面参数，获取 UserID</param>
        /// <param name="isRemoveLeftOne">是否移除首字母</param>
        public static void Log(
            FuncMVC Func,
            OprType oOprType,
            string sTitle,
            object entity,
            PaginationPage pPage,
            bool isRemoveLeftOne = true)
        {
            string sInfo = ToLogInfo(entity, isRemoveLeftOne);
            WriteToDB(Func, oOprType, sTitle, sInfo, pPage.sMVCUserID, pPage.sMVCOID);
        }

        /// <summary>
        /// Same as the entity overload but the caller supplies the log text directly, with no
        /// reflection.
        /// </summary>
        public static void Log(
            FuncMVC Func,
            OprType oOprType,
            string sTitle,
            string sInfo,
            PaginationPage pPage)
        {
            WriteToDB(Func, oOprType, sTitle, sInfo, pPage.sMVCUserID, pPage.sMVCOID);
        }

        /// <summary>
        /// 写入日志到数据库中
        /// </summary>
        /// <param name="Func">功能模块</param>
        /// <param name="oOprType">日志类型</param>
        /// <param name="sTitle">标题</param>
        /// <param name="sInfo">日志内容</param>
        /// <param name="sUserID">用户ID</param>
        public static void Log(
            FuncMVC Func,
            OprType oOprType,
            string sTitle,
            string sInfo, string sUserID)
        {
            // No page object is available here, so the OID column is written as an empty string.
            WriteToDB(Func, oOprType, sTitle, sInfo, sUserID, "");
        }

        /// <summary>
        /// Stores both enum values as their integer text, for example an operation type of 3
        /// becomes "3".
        /// </summary>
        private static void WriteToDB( FuncMVC Func,
            OprType oOprType, string sTitle, string sInfo, string sUserID, string sOID)
        {
            IDbTools? dbtools = DBCacheTools.GetInstance();
            TB_SystemLog tb = new TB_SystemLog();
            tb.sLogModel = ((int)Func).ToString();
            tb.sLogType = ((int)oOprType).ToString();
            tb.sLogTitle = sTitle;
            tb.sLogInfo = sInfo;
            tb.sLogSQL = "";
            tb.sOID = sOID;
            tb.sUserID = sUserID;
            // If no helper can be created the insert is skipped, and the insert's return value is
            // not checked, so a failed write never reaches the caller.
            int result = dbtools?.AddByEntity(tb) ?? -1;
        }

        /// <summary>
        /// Decides the operation type by reflection, using property names held in resources. A null
        /// entity, or an ID property that is null or empty, gives Unknown. A type with no ID
        /// property gives Adding.
        /// </summary>
        private static OprType ToOprType(object? entity)
        {
            OprType oprType = OprType.Unknown;
            if (entity == null)
            {
                oprType = OprType.Unknown;
            } else
            {
                PropertyInfo? propID = entity.GetType()
                    .GetProperty(Resources.KRF_Tools.Propname_sAID);
                if (null != propID)
                {
                    object? objID = entity.GetType().GetProperty(Resources.KRF_Tools.Propname_sAID)
                        ?.GetValue(entity, null);
                    if (objID == null || objID.ToString() == "")
                    {
                        oprType = OprType.Unknown;
                    } else
                    {
                        PropertyInfo? propAddNameUserID = entity.GetType()
                            .GetProperty(Resources.KRF_Tools.Propname_sAddNameUserID);
                        if (null != propAddNameUserID)
                        {
                            object? objAddNameUserID = entity.GetType().GetProperty(
                                    Resources.KRF_Tools.Propname_sAddNameUserID)
                                ?.GetValue(entity, null);
                            if (objAddNameUserID == null || objAddNameUserID.ToString() == "")
                            {
                                oprType = OprType.Adding;
                            } else
                            {
                                oprType = OprType.Amend;
                            }
                        } else
                        {
                            oprType = OprType.Adding;
                        }
                        // The update-user check runs last and overwrites the result of the
                        // add-user check, so it alone decides between Adding and Amend: a filled
                        // value gives Amend, and an empty value or a missing property gives
                        // Adding.
                        PropertyInfo? propUpdateNameUserID = entity.GetType()
                            .GetProperty(Resources.KRF_Tools.Propname_sUpdateNameUserID);
                        if (null != propUpdateNameUserID)
                        {
                            object? objUpdateNameUserID = entity.GetType().GetProperty(
                                    Resources.KRF_Tools.Propname_sUpdateNameUserID)
                                ?.GetValue(entity, null);
                            if (objUpdateNameUserID == null || objUpdateNameUserID.ToString() == "")
                            {
                                oprType = OprType.Adding;
                            } else
                            {
                                oprType = OprType.Amend;
                            }
                        } else
                        {
                            oprType = OprType.Adding;
                        }
                    }
                } else
                {
                    oprType = OprType.Adding;
                }
            }
            return oprType;
        }

        /// <summary>
        /// Lists each public property with a non-null value as "Key=Value&lt;br&gt;", in the order
        /// that reflection returns them. Nulls are skipped, and a null entity gives "".
        /// </summary>
        private static string ToLogInfo(object? entity, bool isRemoveLeftOne = true)
        {
            if (entity == null)
                return "";
            string sInfo = "";
            Type t = entity.GetType();
            for (int i = 0; i < t.GetProperties().Length; i++)
            {
                PropertyInfo p = t.GetProperties()[i];
                string sKey = p.Name;
                if (isRemoveLeftOne == true)
                {
                    // Drops the first character of the property name, for example sName with value
                    // "Tom" becomes "Name=Tom<br>".
                    sKey = p.Name.Substring(1);
                }
                var sValue = p.GetValue(entity, null);
                if (sValue != null)
                {
                    sInfo += sKey + "=" + (sValue != null ? sValue.ToString() : null) + "<br>";
                }
            }

            return sInfo;
        }
    }
}
