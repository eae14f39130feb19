namespace Us.Standard.UsTools
{
    /// <summary>
    /// 设置文件中的 MQTT_Config：服务端连接与 Web 端连接
    /// </summary>
    public class KIOP_MQTTConfig
    {
        /// <summary>
        /// 服务端（本进程）使用的连接
        /// </summary>
        public MQTTConfigItem IBase { get; set; } = new MQTTConfigItem();

        /// <summary>
        /// 浏览器端使用的连接
        /// </summary>
        public MQTTConfigItem Web { get; set; } = new MQTTConfigItem();
    }
}
