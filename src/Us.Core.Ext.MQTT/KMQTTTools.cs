/*
 * Connects one MQTT client to a TCP broker and subscribes it to a list of topics, reporting
 * success or the exception text in an APIResult instead of throwing.
 */
using System;
using System.Threading;
using MQTTnet;
using Us.Core.FrameWork;
using Us.Standard.UsTools;

namespace Us.Core.Ext.MQTT
{
    /// <summary>
    /// MQTT 客户端：连接服务器并订阅配置的主题
    /// </summary>
    public class KMQTTTools
    {
        /// <summary>
        /// Set by Start and kept after it returns, so the connection stays reachable through this
        /// instance.
        /// </summary>
        private IMqttClient _client;

        /// <summary>
        /// 连接 item.connection 指定的服务器（TCP），以 MQueuesName 为客户端标识，订阅 TopicList
        /// </summary>
        /// <returns>result 0 成功，1 失败（msg 为原因）</returns>
        public APIResult Start(MQTTConfigItem item)
        {
            APIResult ret = new APIResult();
            try
            {
                MqttClientFactory factory = new MqttClientFactory();
                _client = factory.CreateMqttClient();

                MqttClientOptionsBuilder ob = new MqttClientOptionsBuilder()
                    .WithTcpServer(item.connection.HostName, item.connection.Port)
                    .WithClientId(item.mqtt_key.MQueuesName);
                if (!string.IsNullOrEmpty(item.connection.UserName))
                {
                    ob = ob.WithCredentials(item.connection.UserName, item.connection.Password);
                }

                // Connect and subscribe both block the calling thread until they finish. Any
                // failure in either, including a null connection or key object, lands in the catch
                // with result 1.
                _client.ConnectAsync(ob.Build(), CancellationToken.None).GetAwaiter().GetResult();

                MqttClientSubscribeOptionsBuilder sb = factory.CreateSubscribeOptionsBuilder();
                // All topic filters are collected into a single subscribe request.
                foreach (string topic in item.mqtt_key.TopicList)
                {
                    sb = sb.WithTopicFilter(topic);
                }
                _client.SubscribeAsync(sb.Build(), CancellationToken.None).GetAwaiter().GetResult();

                ret.result = 0;
            }
            catch (Exception ex)
            {
                ret.result = 1;
                ret.msg = ex.Message;
            }
            return ret;
        }
    }
}
