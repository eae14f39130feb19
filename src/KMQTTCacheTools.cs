using System;
using System.Collections.Generic;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils.DBProp;
using Us.Standard.UsTools;
using System.Collections.Concurrent;
using Us.Core.FrameWork.Utils;
using Us.Core.Ext.MQTT;
using Us.Core.Resources;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KMQTTCacheTools
    {
        private static object obj_lock = new object();

        private static KMQTTTools mqtt_Obj = null;
        private static MQTTConfigItem mqttObj;

        public static KMQTTTools GetInstance()
        {
            // Fast path without locking once the client exists.
            if (mqtt_Obj != null) { return mqtt_Obj; }
            // Checked again inside the lock, so only the first of two threads passing the outer
            // check builds and starts a client.
            lock (obj_lock)
            {
                if (mqtt_Obj == null)
                {
                    mqtt_Obj = getObj();
                }

                return mqtt_Obj;
            }

        }

        /// <summary>
        /// 获取原生对象
        /// </summary>
        /// <returns></returns>
        private static KMQTTTools getObj()
        {
            UsAppSetting cfg = UsKReadAppSettingTools.ReadSetting();

            // The settings object is altered in place with the run-specific suffix.
            MQTTConfigItem item = cfg.MQTT_Config.IBase;

            string defT = item.mqtt_key.MQueuesName;

            // One suffix per process, shared by the connection name, queue name and topics so they
            // all line up.
            string defT_Ex = "N_" + UsKGPTools.UsKDoIt_NewTimeID();

            //发送标识位替换
            item.mqtt_key.MQConnName += "[" + defT_Ex + "]";

            //将占位经度替换成定义的随机值
            defT = defT.Replace("{UsKDate9Num_Ex}", defT_Ex);
            item.mqtt_key.MQueuesName = defT;
            List<string> ss = item.mqtt_key.TopicList;
            string es = K_Const_MQTT.MQTT_KAFKA;

            // The three fixed topics are added only if absent, so repeated setup adds no
            // duplicates.
            if (!ss.Contains(es))
                ss.Add(es);

            es = K_Const_MQTT.MQTT_AIASK;

            if (!ss.Contains(es))
                ss.Add(es);

            es = K_Const_MQTT.MQTT_KAIOPZZTask;

            if (!ss.Contains(es))
                ss.Add(es);

            // Runs after the fixed topics are added so the placeholder is replaced in them too.
            for (int i = 0; i < ss.Count; i++)
            {
                ss[i] = ss[i].Replace("{UsKDate9Num_Ex}", defT_Ex);
            }

            item.mqtt_key.TopicList = ss;
            mqttObj = item;

            // Kept in the field by GetInstance only once started, so the fast path never returns
            // a client that is still starting.
            KMQTTTools client = new KMQTTTools();

            var result = client.Start(item);

            // A failed start is not logged here and the client is still returned and kept.
            if (result.result == 0)
            {
                UsKFileLogTools.AddLog("MQTT实例启动完成，适用于WEBAPI", LogType.Run);
            }


            return client;
        }

        /// <summary>
        /// 获取最新的配置信息
        /// </summary>
        /// <returns></returns>
        public static KIOP_MQTTConfig ReadConfig()
        {
            //读取配置文件
            UsAppSetting cfg = UsKReadAppSettingTools.ReadSetting();

            return cfg.MQTT_Config;
        }
    }
}
