// Stand-in for the login server of the app's host: password and SMS login on the users and projects
// of users.json, session cookies, and a main page that needs a session.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Brarotec.LoginServer
{
    public record User(string login, string password, string phone, string name);
    public record Project(int id, string name);
    public record Data(User[] users, Project[] projects);

    public static class LoginServer
    {
        const string SessionCookie = "session";
        const string SmsCookie = "sms";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] pArgs)
        {
            Data vData = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")));
            var vSessions = new ConcurrentDictionary<string, (User User, DateTime Expires)>();
            var vCodes = new ConcurrentDictionary<string, (string Phone, string Code)>();
            WebApplicationBuilder vBuilder = WebApplication.CreateBuilder(pArgs);
            vBuilder.Services.ConfigureHttpJsonOptions(x => x.SerializerOptions.PropertyNamingPolicy = null);
            WebApplication vApp = vBuilder.Build();

            IResult StartSession(HttpContext pContext, User pUser)
            {
                string vId = NewId();
                DateTime vExpires = DateTime.UtcNow.AddHours(1);
                vSessions[vId] = (pUser, vExpires);
                pContext.Response.Cookies.Append(SessionCookie, vId, new CookieOptions { Expires = vExpires, HttpOnly = true });
                return Results.Json(new { Success = true });
            }

            vApp.MapGet("/login", (HttpContext pContext) =>
            {
                string vHost = pContext.Request.Host.Value;
                var vProjects = vData.projects.Select(x => new { Prosjekt_ID = x.id, Prosjekt = x.name, HostName = vHost, HostUrl = $"{pContext.Request.Scheme}://{vHost}" });
                return Results.Json(new
                {
                    parameters = new object[]
                    {
                        new { name = "username", type = "text", caption = "User name" },
                        new { name = "password", type = "password", caption = "Password" },
                        new { name = "project", type = "list", caption = "Project", valueList = new[] { vProjects } }
                    },
                    primaryButton = new { actionUrl = "/login?ReturnUrl=%2f", name = "login", text = "Log in" }
                });
            });

            vApp.MapPost("/login", async (HttpContext pContext) =>
            {
                IFormCollection vForm = await pContext.Request.ReadFormAsync();
                if (!pContext.Request.Query.ContainsKey("sms"))
                {
                    User vUser = vData.users.FirstOrDefault(x => vForm["grant_type"] == "password" && x.login == vForm["username"] && x.password == vForm["password"]);
                    return vUser == null ? Error("Wrong user name or password") : StartSession(pContext, vUser);
                }
                string vNumber = vForm["smsnumber"];
                string vToken = vForm["SMS_token"];
                if (string.IsNullOrEmpty(vToken))
                {
                    if (!vData.users.Any(x => x.phone == vNumber))
                    {
                        return Error("PHONE_NOT_FOUND");
                    }
                    string vId = NewId();
                    string vCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    vCodes[vId] = (vNumber, vCode);
                    Console.WriteLine($"SMS to {vNumber}: {vCode}");
                    pContext.Response.Cookies.Append(SmsCookie, vId, new CookieOptions { Expires = DateTime.UtcNow.AddMinutes(10), HttpOnly = true });
                    return Results.Json(new { Success = true });
                }
                string vSmsId = pContext.Request.Cookies[SmsCookie] ?? string.Empty;
                if (!vCodes.TryGetValue(vSmsId, out var vSent) || vSent.Phone != vNumber)
                {
                    return Error("PHONE_NOT_MATCHED");
                }
                if (vSent.Code != vToken)
                {
                    return Error("Wrong code");
                }
                vCodes.TryRemove(vSmsId, out _);
                pContext.Response.Cookies.Delete(SmsCookie);
                return StartSession(pContext, vData.users.First(x => x.phone == vNumber));
            });

            vApp.MapGet("/", (HttpContext pContext) =>
            {
                if (vSessions.TryGetValue(pContext.Request.Cookies[SessionCookie] ?? string.Empty, out var vSession) && vSession.Expires > DateTime.UtcNow)
                {
                    string vName = WebUtility.HtmlEncode(vSession.User.name);
                    return Results.Content($"<!DOCTYPE html><html><head><title>{vName}</title></head><body><h1>{vName}</h1></body></html>", "text/html");
                }
                return Results.Redirect("/login?ReturnUrl=%2f");
            });

            return vApp;
        }

        static string NewId()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        }

        static IResult Error(string pError)
        {
            return Results.Json(new { Success = false, Error = pError });
        }
    }
}
