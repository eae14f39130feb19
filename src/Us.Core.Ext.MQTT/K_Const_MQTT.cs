namespace Us.Core.Ext.MQTT
{
    /// <summary>
    /// 系统固定订阅的 MQTT 主题；{UsKDate9Num_Ex} 在启动时换成本进程的运行标识
    /// </summary>
    public class K_Const_MQTT
    {
        /// <summary>
        /// Kafka 转发消息主题（各实例共用）
        /// </summary>
        public const string MQTT_KAFKA = "kiop/kafka";

        /// <summary>
        /// AI 问答回复主题（每个实例一个）
        /// </summary>
        public const string MQTT_AIASK = "kiop/aiask/{UsKDate9Num_Ex}";

        /// <summary>
        /// 自动任务主题（各实例共用）
        /// </summary>
        public const string MQTT_KAIOPZZTask = "kiop/zztask";
    }
}
