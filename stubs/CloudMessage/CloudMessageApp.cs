// Stand-in for the cloud message platform that KIMTAgentTools (Us.Core.FrameWork.ElmeLin) calls over
// HTTP. It sends nothing; it only does what the library relies on:
//   POST /message/api/login                        body {"userid","userpwd"}; checks them against its
//        own settings (CloudMessage:UserID, CloudMessage:UserPwd) and answers
//        {"result":0,"msg":"...","data":{"userid","token"}}, or {"result":-1,"msg":"..."} on a wrong login.
//   POST /message/api/KBSMSMsgAdd?userid=&token=    body: the Us_Core_SMS_Send_V2 JSON; accepted and
//        recorded (CloudMessageStore.Messages) only with a token it issued to that userid; answers
//        {"result":0,"msg":"..."} or {"result":-2,"msg":"..."}.
// Run it alone:  dotnet run --project stubs/CloudMessage -- --urls http://127.0.0.1:5080
//                --CloudMessage:UserID=demo --CloudMessage:UserPwd=demo
// or in a test:  var app = CloudMessageApp.Start("http://127.0.0.1:5080", "demo", "demo"); ... app.StopAsync();
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CloudMessage
{
    /// <summary>Login request body.</summary>
    public class LoginRequest
    {
        public string userid { get; set; }
        public string userpwd { get; set; }
    }

    /// <summary>Message body, as KIMTAgentTools serialises Us_Core_SMS_Send_V2.</summary>
    public class SmsMessage
    {
        public string phone { get; set; }
        public int smstype { get; set; }
        public string smstemplatecode { get; set; }
        public string smspara { get; set; }
    }

    /// <summary>Issued tokens and accepted messages.</summary>
    public class CloudMessageStore
    {
        /// <summary>token -> userid</summary>
        public ConcurrentDictionary<string, string> Tokens { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Accepted messages, in order.</summary>
        public ConcurrentQueue<SmsMessage> Messages { get; } = new ConcurrentQueue<SmsMessage>();
    }

    public class CloudMessageApp
    {
        public static void Main(string[] args)
        {
            Build(args, null).Run();
        }

        /// <summary>
        /// Starts the platform on <paramref name="url"/> (e.g. http://127.0.0.1:5080) with the one account
        /// userid/pwd and returns the running app; its CloudMessageStore is in app.Services.
        /// </summary>
        public static WebApplication Start(string url, string userid, string pwd)
        {
            WebApplication app = Build(new string[0], new Dictionary<string, string>
            {
                ["CloudMessage:UserID"] = userid,
                ["CloudMessage:UserPwd"] = pwd
            });
            app.Urls.Add(url);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static WebApplication Build(string[] args, Dictionary<string, string> settings)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (settings != null)
            {
                builder.Configuration.AddInMemoryCollection(settings);
            }
            builder.Services.AddSingleton<CloudMessageStore>();
            WebApplication app = builder.Build();

            app.MapPost("/message/api/login", (LoginRequest req, IConfiguration config, CloudMessageStore store) =>
            {
                string userid = config["CloudMessage:UserID"];
                string pwd = config["CloudMessage:UserPwd"];
                if (req == null || string.IsNullOrEmpty(userid) || req.userid != userid || req.userpwd != pwd)
                {
                    return Results.Json(new { result = -1, msg = "用户名或密码错误" });
                }
                string token = Guid.NewGuid().ToString("N");
                store.Tokens[token] = userid;
                return Results.Json(new { result = 0, msg = "登录成功", data = new { userid = userid, token = token } });
            });

            app.MapPost("/message/api/KBSMSMsgAdd", (string userid, string token, SmsMessage msg, CloudMessageStore store) =>
            {
                if (string.IsNullOrEmpty(token) || !store.Tokens.TryGetValue(token, out string owner) || owner != userid)
                {
                    return Results.Json(new { result = -2, msg = "token无效" });
                }
                store.Messages.Enqueue(msg);
                return Results.Json(new { result = 0, msg = "短信已提交" });
            });

            return app;
        }
    }
}
