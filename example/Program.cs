// The shortest host of the library: settings (the library's appsettings.json, SQLite), session, the
// HttpContext accessor, the service locator, MVC with the library as an application part, one controller.
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Us.Core.FrameWork.ElmeLin;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;

// Create the SQLite database from the shipped schema when it is missing.
string cs = UsKReadAppSettingTools.ReadSetting().DBConfig.ConnString_Sqlite;
if (!File.Exists(new SqliteConnectionStringBuilder(cs).DataSource))
{
    using var conn = new SqliteConnection(cs);
    conn.Open();
    foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Schema", "SQLite"), "*.sql").Order())
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = File.ReadAllText(f);
        cmd.ExecuteNonQuery();
    }
}

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddHttpContextAccessor();
builder.Services.AddDistributedMemoryCache().AddSession();
builder.Services.AddSingleton<IUserInfoService, UsUserInfoService>();
builder.Services.AddControllersWithViews().AddApplicationPart(typeof(OBaseController).Assembly);
var app = builder.Build();
UsServiceLocator.Instance = app.Services;
app.UseSession();
app.MapControllerRoute("default", "{controller}/{action}");
app.Run();

public class DemoController : OBaseController
{
    /// <summary>Open to all: echoes "name" from the JSON body.</summary>
    [UsAttr(AttrType.N)]
    public IActionResult Open() => KControlTools.KActionResultJson(new { hello = USDictGetJson("name"), login = UserIsLogin });

    /// <summary>Needs a login token (cookie UsKToken).</summary>
    public IActionResult Me() => KControlTools.KActionResultJson(new { LoginUserInfo.userid, LoginUserInfo.roleid });
}
