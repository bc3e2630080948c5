/*
 * Serves the api/dashboard endpoints for alert rules and dashboard groups. Create and update map
 * the posted DashboardAlert to a NoahMicroServiceRule with ModelMapper and pass it to
 * SupportActions. Delete passes only the alert guid. Search validates and merges the rule
 * searches, queries NoahMicroServiceRulesManager, folds the matching rows into alerts and attaches
 * their history. Each handler body is passed to TryHandle as a lambda, and the group action ids
 * come from a FileServiceChannel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using AutoMapper;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTApi.Mappers;
using Privevex.Noah.NoahServerRESTModel;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Swashbuckle.Swagger.Annotations;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    /// <summary>
    /// Creates, updates and deletes alert rules
    /// </summary>
    [RoutePrefix("api/dashboard")]
    [SwaggerResponse(HttpStatusCode.InternalServerError, Type = typeof(ExceptionResponce))]
    [NoahMobileExceptionFilter]
    public class DashboardController : BaseController
    {
        /// <summary>
        /// Creates a new micro service rule
        /// </summary>
        /// <param name="dashboardAlert"></param>
        /// <returns></returns>
        [Route("alerts")]
        [ResponseType(typeof(Boolean))]
        [HttpPost]
        public HttpResponseMessage CreateDashboardAlert([FromBody] DashboardAlert dashboardAlert) => TryHandle(
            () =>
            {
                var actions = new SupportActions();
                // The response is always true once CreateMicroServiceRule returns, so a failed
                // create shows up only as an exception and never as a false result.
                var rule = ModelMapper.Map<DashboardAlert, NoahMicroServiceRule>(dashboardAlert);
                actions.CreateMicroServiceRule(rule);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Updates the micro service rule
        /// </summary>
        /// <param name="dashboardAlert"></param>
        /// <returns></returns>
        [Route("alerts")]
        [ResponseType(typeof(Boolean))]
        [HttpPut]
        public HttpResponseMessage UpdateDashboardAlert([FromBody] DashboardAlert dashboardAlert) => TryHandle(
            () =>
            {
                var actions = new SupportActions();
                // This uses the same mapping as create, so any change to the
                // DashboardAlert-to-rule mapping affects both endpoints.
                var rule = ModelMapper.Map<DashboardAlert, NoahMicroServiceRule>(dashboardAlert);
                actions.UpdateMicroServiceRule(rule);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// Archives the dashboard alert.
        /// If the alert has history records, it gets marked the alert as outdated,
        /// otherwise the alert gets removed
        /// </summary>
        /// <param name="alertguid">The alertguid.</param>
        /// <returns></returns>
        [Route("alerts/{alertguid}")]
        [ResponseType(typeof(Boolean))]
        [HttpDelete]
        public HttpResponseMessage ArchiveDashboardAlert([FromUri] Guid alertguid) => TryHandle(
            () =>
            {
                var actions = new SupportActions();
                // The choice between archiving and deleting described above is not made in this
                // method, because only the guid is forwarded.
                actions.RemoveMicroServiceRule(alertguid);
                return Request.CreateResponse(HttpStatusCode.OK, true);
            });

        /// <summary>
        /// If any alert satisfies the search options, the alerts are returned (including their history records if any), otherwise NoContent results is returned.
        /// </summary>
        /// <param name="searchOptions"></param>
        /// <returns>The list of alerts</returns>
        [Route("alerts/search")]
        [ResponseType(typeof(DashboardAlert[]))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Type = typeof(ResourceErrorResponse<ModelValidationError>))]
        [HttpPost]
        public HttpResponseMessage GetDashboardAlerts([FromBody] DashboardAlertSearchOptions searchOptions) => TryHandle(() =>
        {
            var mappingResult = new RequestToSearchOptionsMapperResult();
            // Each search is mapped and validated in turn. The first invalid one ends the request
            // with 400 and the validation error. Searches already mapped are discarded, and valid
            // ones add their rule searches to one combined list.
            foreach (var search in searchOptions.RuleSearches)
            {
                var map = RequestToSearchOptionsMapper.MapMicroServiceRuleSearch(search);
                if (!map.IsValid)
                {
                    var message = new ModelValidationError(map, "Invalid search options");
                    return Request.CreateResponse(HttpStatusCode.BadRequest, message);
                }

                mappingResult.RuleSearches.AddRange(map.RuleSearches);
            }

            var manager = new NoahMicroServiceRulesManager();

            var mappedAlerts = new List<DashboardAlert>();
            // All accumulated searches run in a single call, and the result is shaped into alerts
            // below.
            var searchResult = manager.SearchMicroServiceRules(mappingResult.RuleSearches);
            // Rows that share a Task.Guid form one alert. The first row supplies the alert's
            // fields, and every row adds its subscriber URL. For example, rows
            // (A,u1),(A,u2),(B,u3) give two alerts: A with [u1,u2] and B with [u3].
            var grouped = searchResult.GroupBy(
                x => x.Task.Guid, (k, g) =>
                {
                    var alert = new DashboardAlert(g.First());
                    alert.SubscriberUrls = g.Select(r => r.Subscriber.SubscribeUrl).ToList();
                    return alert;
                });
            mappedAlerts.AddRange(grouped);

            //also remap the history of each alert

            var uuids = mappedAlerts.Select(x => x.AlertId).ToList();
            // A null history is replaced with an empty list, so the merge always receives a list.
            var histories = manager.GetDashboardAlertHistory(uuids) ?? new List<DashboardAlertHistoryRecord>();
            var mergedAlerts = RequestToSearchOptionsMapper.MergeAlertHistoryRecords(mappedAlerts, histories);

            // Both a null merge result and no matching alerts produce 204 with an empty string
            // body rather than an empty array.
            if (mergedAlerts == null || !mergedAlerts.Any())
            {
                return Request.CreateResponse(HttpStatusCode.NoContent, string.Empty);
            }

            return Request.CreateResponse(HttpStatusCode.OK, mergedAlerts);
        });

        /// <summary>
        /// Returns the action ids from dashboard group
        /// </summary>
        /// <param name="groupGUID">The group GUID.</param>
        /// <returns></returns>
        [Route("group/{groupguid}/actions")]
        [HttpGet]
        [ResponseType(typeof(List<Int32>))]
        public HttpResponseMessage GetActionIDsFromDashboardGroup([FromUri] Guid groupGUID) => TryHandle(() =>
        {
            List<int> actionIDs;
            // The using block disposes the channel right after the fetch. The ids are kept in the
            // outer variable so the response is built after the channel is closed.
            using (var fileChannel = new FileServiceChannel())
            {
                actionIDs = fileChannel.GetActionIDs(groupGUID);
            }

            return Request.CreateResponse(HttpStatusCode.OK, actionIDs);
        });
    }
}
