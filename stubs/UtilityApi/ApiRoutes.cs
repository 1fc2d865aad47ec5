// Stand-in for the utility's servers: maps every route the app's core names (Garmenix.Com.Services.Routes).
using Garmenix.Com.Models;
using Garmenix.Com.Models.ServerStatus;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class ApiRoutes
    {
        internal static void Map(WebApplication app)
        {
            app.MapGet(Routes.Labels, () =>
            {
                lock (Api.Data)
                {
                    var labels = Api.Data.Labels.Select(l => new LabelData
                    {
                        Key = l.Key,
                        ShortDescription = l.Value,
                        LongDescription = Api.Data.LongLabels.TryGetValue(l.Key, out var text) ? text : l.Value,
                    }).ToList();
                    return Api.Json(labels);
                }
            });
            app.MapGet(Routes.Status, () =>
            {
                var status = Api.Data.ServerStatus;
                if (status.HttpStatus != 200)
                {
                    throw Api.Fail("Service Unavailable", status.HttpStatus);
                }
                return Api.Json(new ServerStatusResponse { Enabled = status.Enabled });
            });
            AuthRoutes.Map(app);
            RegistrationRoutes.Map(app);
            AccountRoutes.Map(app);
            PaymentRoutes.Map(app);
            ContactRoutes.Map(app);
            OutageRoutes.Map(app);
            UsageRoutes.Map(app);
            app.MapFallback((HttpContext context) => Api.WriteError(context, 404, "No such route: " + context.Request.Path));
        }
    }
}
