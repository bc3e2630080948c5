/*
 * Wraps calls to the cloud app API clients for password reset, user accounts, roles, patient
 * search, patients, comments, actions, setup data and companies, and gives each call its own
 * dependency-injection scope, timing, metrics and correlated logging. Each method creates a scope
 * from Startup.ServiceProvider, resolves one typed client from it, gets a token from
 * XCorrelationToken, starts a Stopwatch, awaits one client call and reads the elapsed
 * milliseconds. When the call returns an ApiResult, a status below 400 records a "success" metric
 * and an info line, and any other status records a "failure" metric and an error line. The result,
 * possibly null, is returned either way. Exceptions are logged with the token and rethrown without
 * a metric, and most methods add a finally block that logs an error when the returned model's own
 * status code falls into particular ranges.
 */
using Noah.Cloud.App.ApiClient;
using Noah.Cloud.App.Public.Model;
using Noah.Cloud.App.Public.Model.AdvancedSearch;
using Noah.Cloud.App.Public.Model.Notifications;
using Noah.Cloud.Common.Public.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

using System.Runtime.InteropServices;
using CoreUtil.log;
using NoahServerLib;
using log4net;
using log4net.Core;
#pragma warning disable 1591

namespace NoahDatabaseCoreCloud
{
    using Microsoft.Extensions.DependencyInjection;

    partial class ApiClientWrapper
    {
        /// <summary>
        /// Forwards a password reset request with the caller's correlation id and returns the
        /// response model whatever its status, so a response with status 400 or above still reaches
        /// the caller and must be checked there. The metric and log outcome depend on the ApiResult
        /// status; the extra error in the finally block depends on the response model's own
        /// HttpStatusCode.
        /// </summary>
        public async Task<PasswordResetResponse> SendPasswordResetAsync(PasswordResetRequest resetRequest, string x_Correlation_ID)
        {
            // A new scope per call means scoped client registrations are resolved fresh and
            // disposed when this using block ends. Because the return statement sits inside the
            // block, disposal happens only after the await, the logging and the finally check have
            // all finished.
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                // GetRequiredService throws when no IPasswordResetClient is registered. This line
                // runs before the try block, so such a failure propagates without the
                // correlation-tagged exception log below.
                IPasswordResetClient passwordResetClient =
                        provider.GetRequiredService<IPasswordResetClient>();
                // This token is generated locally and tags the metric and every log line of this
                // call. It is separate from x_Correlation_ID, which is only passed on to the
                // client.
                string correlationToken = XCorrelationToken();
                // Declared outside the try so the catch block can hand it to the exception
                // formatter. It can only still be null there if StartNew itself fails.
                Stopwatch sw = null;
                PasswordResetResponse returnValue = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    ApiResult<PasswordResetResponse> ret = await passwordResetClient.PostAsync(resetRequest, x_Correlation_ID);
                    // The elapsed time is read right after the await and before any logging, so
                    // the recorded metric covers the client call and not the time spent formatting
                    // log messages.
                    long elapsedMs = sw.ElapsedMilliseconds;
                    // The model is kept whatever the status, so an error response with a body is
                    // still returned to the caller rather than replaced by null.
                    returnValue = ret?.Result;
                    // The outcome is decided by the ApiResult's status, not the model's. For
                    // example, 204 or 302 count as success, while 400 or 503 count as failure.
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api PasswordReset success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "pw reset"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "SendPasswordResetAsync", exc, "Noah.Cloud.App.Api PasswordReset exception."));
                    // A bare throw rethrows the same exception with its original stack trace after
                    // it has been logged. The catch records no metric, so calls that throw are
                    // missing from the success and failure counts.
                    throw;
                }
                finally
                {
                    // These are lifted nullable comparisons. When returnValue is null, both sides
                    // compare against null, both are false, and nothing is logged. A model status
                    // of 100 (below 200) or 206 logs the "failed" line, while 200, 204 or 404 do
                    // not.
                    if (200 > returnValue?.HttpStatusCode || 206 == returnValue?.HttpStatusCode)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api PasswordReset failed: {returnValue?.HttpStatusCode}"));
                    }
                }
                // Returned after the finally block has run. If an exception was thrown, this line
                // is never reached.
                return returnValue;
            }
        }
        /// <summary>
        /// Calls PutAsync on the user account client for the given account id, forwarding the
        /// caller's correlation id, and returns the updated account model. The model is returned
        /// even when the ApiResult status is 400 or above, and null when the ApiResult carries no
        /// result.
        /// </summary>
        public async Task<UserAccount> UpdateUserAccountAsync(Guid userAccountId,
                                                              UpdateUserAccountRequest userAccountRequest,
                                                              string x_Correlation_ID)
        {
            // Scope per call, as in the other methods: the resolved IUserAccountClient lives only
            // until this block ends after the await.
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserAccountClient userAccountClient =
                        provider.GetRequiredService<IUserAccountClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                UserAccount userAccount = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The account id, request and correlation id are passed through unchanged; no
                    // validation of the request happens in this wrapper.
                    ApiResult<UserAccount> ret = await userAccountClient.PutAsync(userAccountId, userAccountRequest, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    userAccount = ret?.Result;
                    // Only the ApiResult status drives the metric here. For example, a 409 marks
                    // the call as "failure", but the account model it carried is still returned.
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api UpdateUserAccountAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "UpdateUserAccountAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "UpdateUserAccountAsync", exc, "Noah.Cloud.App.Api UpdateUserAccountAsync exception."));
                    throw;
                }
                finally
                {
                    // Unlike the password reset check, this one needs a non-null account whose own
                    // status is below 200 and not 206. A status of 100 is logged, while 206 is not
                    // below 200 and so is not logged here.
                    if (null != userAccount && 200 > userAccount.HttpStatusCode && 206 != userAccount.HttpStatusCode)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api UpdateUserAccountAsync failed: {userAccount.HttpStatusCode}"));
                    }
                }
                return userAccount;
            }

        }
        /// <summary>
        /// Changes a user account's email address and reduces the outcome to a bool instead of
        /// returning the ChangeEmailResponse. The metric uses the ApiResult status, while the
        /// returned bool uses the response model's own status.
        /// </summary>
        public async Task<bool> ChangeEmailAddressAsync(Guid userAccountId, ChangeEmailRequest changeEmailRequest, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserAccountClient userAccountClient =
                        provider.GetRequiredService<IUserAccountClient>();


                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                ChangeEmailResponse changeEmailResponse = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // Uses the same IUserAccountClient type as UpdateUserAccountAsync, but
                    // resolved from this call's own scope, so the two methods share no client
                    // instance through this code.
                    ApiResult<ChangeEmailResponse> ret = await userAccountClient.ChangeEmailAddressAsync(userAccountId, changeEmailRequest, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    changeEmailResponse = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api ChangeEmailAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "ChangeEmailAsync"));
                    }
                }
                catch (Exception exc)
                {
                    // The exception label passed here names the method ChangeEmailAddressAsync,
                    // while the message text and the success and failure lines use
                    // ChangeEmailAsync, so searches of the log need both spellings.
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "ChangeEmailAddressAsync", exc, "Noah.Cloud.App.Api ChangeEmailAsync exception."));
                    throw;
                }
                finally
                {
                    // As in SendPasswordResetAsync, a null response makes both lifted comparisons
                    // false, so only a model status below 200 or exactly 206 produces this error
                    // line.
                    if (200 > changeEmailResponse?.HttpStatusCode || 206 == changeEmailResponse?.HttpStatusCode)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api ChangeEmailAsync failed: {changeEmailResponse?.HttpStatusCode}"));
                    }
                }
                // Maps the model to a bool. A null response gives false. A status of 409 gives
                // false because it is 400 or above. A status of 200, or 206, gives true, even
                // though 206 also triggered the error line in the finally block.
                return changeEmailResponse == null || changeEmailResponse.HttpStatusCode >= 400 ? false : true;
            }
        }

        /// <summary>
        /// Asks the API to reissue the password for the given account and returns the bool that the
        /// ApiResult carries. If the ApiResult is null, the method returns false.
        /// </summary>
        public async Task<bool> ReissueUserAccountPasswordAsync(Guid userAccountId, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserAccountClient userAccountClient =
                        provider.GetRequiredService<IUserAccountClient>();
                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                // Starts as false so that, if the await throws, the finally block sees false and
                // adds its error line before the exception propagates.
                bool returnValue = false;
                try
                {
                    sw = Stopwatch.StartNew();
                    ApiResult<bool> ret = await userAccountClient.ReissueUserAccountPasswordAsync(userAccountId, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    // ret?.Result gives a nullable bool; ?? false turns a missing ApiResult into
                    // false rather than leaving the value undefined.
                    returnValue = ret?.Result ?? false;

                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api ReissueUserAccountPasswordAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "ReissueUserAccountPasswordAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "ReissueUserAccountPasswordAsync", exc, "Noah.Cloud.App.Api ReissueUserAccountPasswordAsync exception."));
                    throw;
                }
                finally
                {
                    // Fires whenever the value is false. That includes a call the API answered
                    // with a status below 400 but a false result, so one call can log both a
                    // success info line and this error line, and it also fires in addition to the
                    // exception log when the call throws.
                    if (true != returnValue)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api ReissueUserAccountPasswordAsync has a false return value."));
                    }
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Activates the given user account and returns the API's bool result, with false when no
        /// ApiResult comes back. Its logging follows the same pattern as
        /// ReissueUserAccountPasswordAsync.
        /// </summary>
        public async Task<bool> ActivateUserAccountAsync(Guid userAccountId, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserAccountClient userAccountClient =
                        provider.GetRequiredService<IUserAccountClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                // The false default means an exception during the await also produces the "false
                // return value" error from the finally block, in addition to the exception log.
                bool returnValue = false;
                try
                {
                    sw = Stopwatch.StartNew();
                    ApiResult<bool> ret = await userAccountClient.ActivateUserAccountAsync(userAccountId, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    // A status of 400 or above with Result false returns false and logs "failure"
                    // plus the false-value error. A status below 400 with Result true logs success
                    // only.
                    returnValue = ret?.Result ?? false;

                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api ActivateUserAccountAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "ActivateUserAccountAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "ActivateUserAccountAsync", exc, "Noah.Cloud.App.Api ActivateUserAccountAsync exception."));
                    throw;
                }
                finally
                {
                    // Checks only the bool, not the status, so a true result logs nothing extra
                    // even if the status classified the call as a failure.
                    if (true != returnValue)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api ActivateUserAccountAsync has a false return value."));
                    }
                }

                return returnValue;
            }
        }
        /// <summary>
        /// Fetches the role for a NoahRoleId. It takes no correlation id from the caller and
        /// forwards none to the client, so only the locally generated token ties these log lines
        /// together.
        /// </summary>
        public async Task<UserRole> GetUserRoleAsync(Noah.Cloud.Common.Public.Model.NoahRoleId noahRoleId)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserRoleClient userRoleClient =
                        provider.GetRequiredService<IUserRoleClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                UserRole userRole = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The role id is the only argument. The overload below is chosen by the int
                    // parameter type, not by this enum-like id.
                    ApiResult<UserRole> ret = await userRoleClient.GetUserRoleAsync(noahRoleId);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    userRole = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetUserRoleAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetUserRoleAsync"));
                    }
                }
                catch (Exception exc)
                {
                    // Unlike most methods here, the exception is logged through FormatLogMessage
                    // with the role id and stopwatch rather than the correlation formatter. The
                    // correlation token is not passed to this line, so it cannot be matched to the
                    // other lines of the call by the token.
                    Log.Error(FormatLogMessage($"Noah.Cloud.App.Api GetUserRoleAsync exception.  Id={noahRoleId}", exc, sw));
                    throw;
                }
                finally
                {
                    // Logs only for a non-null role whose own status is below 200, for example
                    // 100. A 206 is never logged here because it is not below 200.
                    if (null != userRole && 200 > userRole.HttpStatusCode && 206 != userRole.HttpStatusCode)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetUserRoleAsync failed: {userRole.HttpStatusCode}"));
                    }
                }
                return userRole;
            }
        }
        /// <summary>
        /// Overload that looks up the role by an int account id. Apart from the argument and the id
        /// in the exception message, its flow matches the NoahRoleId overload above.
        /// </summary>
        public async Task<UserRole> GetUserRoleAsync(int legacyUserAccountId)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IUserRoleClient userRoleClient =
                        provider.GetRequiredService<IUserRoleClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                UserRole userRole = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The int id is forwarded unchanged. Any value, including 0 or a negative
                    // number, reaches the client because this wrapper does no range check.
                    ApiResult<UserRole> ret = await userRoleClient.GetUserRoleAsync(legacyUserAccountId);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    userRole = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetUserRoleAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetUserRoleAsync"));
                    }
                }
                catch (Exception exc)
                {
                    // The id goes into the exception text so a failed lookup can be traced to its
                    // account, since this message carries no correlation token.
                    Log.Error(FormatLogMessage($"Noah.Cloud.App.Api GetUserRoleAsync exception.  Id={legacyUserAccountId}", exc, sw));
                    throw;
                }
                finally
                {
                    if (null != userRole && 200 > userRole.HttpStatusCode && 206 != userRole.HttpStatusCode)
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetUserRoleAsync failed: {userRole.HttpStatusCode}"));
                    }
                }

                return userRole;
            }
        }

        /// <summary>
        /// Runs a patient search with a raw string body and a search mode given as an int,
        /// returning one page of patients, or null when the ApiResult carries no result.
        /// </summary>
        public async Task<PagedCollectionOfPatient> SearchPatientsAsync(int searchMode, string body, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientSearchClient patientSearchClient =
                        provider.GetRequiredService<IPatientSearchClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PagedCollectionOfPatient patientCollection = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The int is cast straight to SearchModeType. A C# enum cast accepts any int,
                    // including values that match no defined member, so the value reaches the
                    // client without being checked.
                    ApiResult<PagedCollectionOfPatient> ret = await patientSearchClient.PostAsync((SearchModeType)searchMode, body, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patientCollection = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api SearchPatientsAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "SearchPatientsAsync"));
                    }
                }
                catch (Exception exc)
                {
                    // The "(body)" in the label tells this string-body search apart from
                    // AdvancedSearchPatientsAsync in the exception logs.
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "SearchPatientsAsync (body)", exc, "Noah.Cloud.App.Api SearchPatientsAsync exception."));
                    throw;
                }
                finally
                {
                    // The explicit null check comes first, so this version dereferences the model
                    // safely. The error is logged when the page's status is below 200, for example
                    // 100, or exactly 206.
                    if (null != patientCollection && (200 > patientCollection.HttpStatusCode || 206 == patientCollection.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api SearchPatientsAsync failed: {patientCollection.HttpStatusCode}"));
                    }
                }

                return patientCollection;
            }
        }

        /// <summary>
        /// Runs the structured advanced patient search. skip and take are forwarded as given for
        /// paging, so, for example, skip 40 and take 20 would request the third page of 20 if the
        /// service pages that way.
        /// </summary>
        public async Task<PagedCollectionOfPatient> AdvancedSearchPatientsAsync(int skip, int take, AdvancedSearchInput body, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientSearchClient patientSearchClient =
                        provider.GetRequiredService<IPatientSearchClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PagedCollectionOfPatient patientCollection = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // No bounds are applied here: a negative skip or a take of 0 goes to the
                    // client unchanged.
                    ApiResult<PagedCollectionOfPatient> ret = await patientSearchClient.AdvancedPostAsync(skip, take, body, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patientCollection = ret?.Result;

                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api AdvancedSearchPatientsAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "AdvancedSearchPatientsAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "AdvancedSearchPatientsAsync", exc, "Noah.Cloud.App.Api AdvancedSearchPatientsAsync exception."));
                    throw;
                }
                finally
                {
                    // This is the same status rule as in SearchPatientsAsync. A page whose status
                    // is 206 is still returned to the caller after the error line is written.
                    if (null != patientCollection && (200 > patientCollection.HttpStatusCode || 206 == patientCollection.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api AdvancedSearchPatientsAsync failed: {patientCollection.HttpStatusCode}"));
                    }
                }

                return patientCollection;
            }
        }

        /// <summary>
        /// Creates a patient and returns the created model. It is the only method here that also
        /// writes start and stop debug lines keyed by the caller's x_Correlation_ID, next to the
        /// usual lines keyed by the generated token.
        /// </summary>
        public async Task<Patient> CreatePatientAsync(CreatePatientRequest createPatient, string x_Correlation_ID)
        {
            // Written before the scope is created, so a start line appears even when resolving
            // IPatientClient fails.
            DebugLogFunctionStart(x_Correlation_ID, $"start CreatePatientAsync(createPatient, '{x_Correlation_ID}')");
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientClient patientClient =
                        provider.GetRequiredService<IPatientClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                Patient patient = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The create request and the caller's correlation id are forwarded unchanged.
                    // A status of 400 or above does not throw here; it returns whatever model the
                    // ApiResult holds.
                    ApiResult<Patient> ret = await patientClient.PostAsync(createPatient, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patient = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api CreatePatientAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "CreatePatientAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "CreatePatientAsync", exc, "Noah.Cloud.App.Api CreatePatientAsync exception."));
                    throw;
                }
                finally
                {
                    // For example, a created patient whose model status is 206 is logged as failed
                    // but still returned.
                    if (null != patient && (200 > patient.HttpStatusCode || 206 == patient.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api CreatePatientAsync failed: {patient.HttpStatusCode}"));
                    }
                }
                // Reached only on normal completion. An exception rethrown from the catch skips
                // this line, so a start line without a matching stop line marks a call that threw.
                DebugLogFunctionStop(x_Correlation_ID, $"stop CreatePatientAsync(createPatient, '{x_Correlation_ID}').");
                return patient;
            }
        }
        /// <summary>
        /// Updates a patient found by its legacy int id. The eTag is passed to PatchAsync unchanged
        /// alongside the request and correlation id.
        /// </summary>
        public async Task<Patient> UpdatePatientAsync(int legacyPatientId, UpdatePatientLegacyRequest request, string x_Correlation_ID, string eTag)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientClient patientClient =
                        provider.GetRequiredService<IPatientClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                Patient patient = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // Overload resolution on the int id and UpdatePatientLegacyRequest selects the
                    // legacy PatchAsync. The Guid overload below calls a different PatchAsync that
                    // takes no eTag.
                    ApiResult<Patient> ret = await patientClient.PatchAsync(legacyPatientId, request, x_Correlation_ID, eTag);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patient = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api UpdatePatientAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "UpdatePatientAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "UpdatePatientAsync", exc, "Noah.Cloud.App.Api UpdatePatientAsync exception."));
                    throw;
                }
                finally
                {
                    // After the explicit null check, a model status below 200 or equal to 206
                    // writes the error line. The patient is returned in both cases.
                    if (null != patient && (200 > patient.HttpStatusCode || 206 == patient.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api UpdatePatientAsync failed: {patient.HttpStatusCode}"));
                    }
                }
                return patient;
            }
        }
        /// <summary>
        /// Updates a patient found by its Guid id using UpdatePatientRequest. It takes no eTag, and
        /// otherwise follows the same flow as the legacy overload.
        /// </summary>
        public async Task<Patient> UpdatePatientAsync(Guid patientId, UpdatePatientRequest request, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientClient patientClient =
                        provider.GetRequiredService<IPatientClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                Patient patient = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    ApiResult<Patient> ret = await patientClient.PatchAsync(patientId, request, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patient = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api UpdatePatientAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "UpdatePatientAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "UpdatePatientAsync", exc, "Noah.Cloud.App.Api UpdatePatientAsync exception."));
                    throw;
                }
                finally
                {
                    // patient has already been checked for null, so the ?. operators here always
                    // find a value. The rule matches the legacy overload: below 200 or exactly
                    // 206.
                    if (null != patient && (200 > patient?.HttpStatusCode || 206 == patient?.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api UpdatePatientAsync failed: {patient.HttpStatusCode}"));
                    }
                }
                return patient;
            }
        }
        /// <summary>
        /// Deletes a patient by legacy id and returns no value. There is no ApiResult to inspect,
        /// so success is judged only by whether the call throws.
        /// </summary>
        public async Task DeletePatientAsync(int legacyPatientId, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientClient patientClient =
                        provider.GetRequiredService<IPatientClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // Any outcome of DeleteAsync that does not throw leads to a "success" metric
                    // and info line. This method has no code path that records "failure".
                    await patientClient.DeleteAsync(legacyPatientId, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    // Recorded after the await completes, so a thrown exception skips both this
                    // metric and the success log.
                    SetApiCallMetrics(correlationToken, elapsedMs, "success");
                    Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api DeletePatientAsync success."));
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "DeletePatientAsync", exc, "Noah.Cloud.App.Api DeletePatientAsync exception."));
                    throw;
                }
            }
        }
        /// <summary>
        /// Saves a comment for the patient with the given legacy id through PutAsync, and returns
        /// the stored comment model, or null when the ApiResult carries none.
        /// </summary>
        public async Task<PatientComment> SavePatientCommentAsync(int legacyPatientId,
                                                                  PatientCommentLegacyRequest request,
                                                                  string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientCommentClient patientCommentClient =
                        provider.GetRequiredService<IPatientCommentClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PatientComment patientComment = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The request and correlation id are forwarded as given. A comment returned
                    // with a status of 400 or above is still passed back to the caller.
                    ApiResult<PatientComment> ret = await patientCommentClient.PutAsync(legacyPatientId, request, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patientComment = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api SavePatientCommentAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "SavePatientCommentAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "SavePatientCommentAsync", exc, "Noah.Cloud.App.Api SavePatientCommentAsync exception."));
                    throw;
                }
                finally
                {
                    // For example, a comment model with status 206 produces the error line and is
                    // then returned unchanged.
                    if (null != patientComment && (200 > patientComment.HttpStatusCode || 206 == patientComment.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api SavePatientCommentAsync failed: {patientComment.HttpStatusCode}"));
                    }
                }
                return patientComment;
            }
        }

        /// <summary>
        /// Triggers SynchronizeActionWithNifAsync for a patient's legacy id. The int format is
        /// forwarded without any check, and there is no result to return.
        /// </summary>
        public async Task SynchronizeActionWithNifAsync(int legacyPatientId, int format, string x_Correlation_ID)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientClient patientClient =
                        provider.GetRequiredService<IPatientClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // As in DeletePatientAsync, there is no status to check, so completing without
                    // an exception counts as success.
                    await patientClient.SynchronizeActionWithNifAsync(legacyPatientId, format, x_Correlation_ID);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    SetApiCallMetrics(correlationToken, elapsedMs, "success");
                    Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api SynchronizeActionWithNifAsync success."));
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "SynchronizeActionWithNifAsync", exc, "Noah.Cloud.App.Api SynchronizeActionWithNifAsync exception."));
                    throw;
                }
            }
        }
        /// <summary>
        /// Fetches one page of a patient's actions filtered by the given data types. This method
        /// has no caller correlation id parameter.
        /// </summary>
        public async Task<PagedCollectionOfAction> GetPatientActionsAsync(int legacyPatientId, int skip, int take, IEnumerable<int> dataTypes)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientActionClient patientActionClient =
                        provider.GetRequiredService<IPatientActionClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PagedCollectionOfAction patientActions = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The locally generated correlationToken is passed where the other methods
                    // forward x_Correlation_ID, so the client call and these log lines share the
                    // same token. dataTypes is passed through as given, whether null or empty.
                    ApiResult<PagedCollectionOfAction> ret = await patientActionClient.GetAsync(legacyPatientId, skip, take, dataTypes, correlationToken);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    patientActions = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetPatientActionsAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetPatientActionsAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "GetPatientActionsAsync", exc, "Noah.Cloud.App.Api GetPatientActionsAsync exception."));
                    throw;
                }
                finally
                {
                    // A null page, for example from a missing ApiResult result, skips this check.
                    // A page with status below 200 or exactly 206 is logged and still returned.
                    if (null != patientActions && (200 > patientActions.HttpStatusCode || 206 == patientActions.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetPatientActionsAsync failed: {patientActions.HttpStatusCode}"));

                    }
                }

                return patientActions;
            }
        }

        /// <summary>
        /// Fetches the preview for one action by its Guid. Only the action id is sent; no
        /// correlation id is forwarded to the client.
        /// </summary>
        public async Task<ActionPreview> GetPatientActionPreview(Guid actionId)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                IPatientActionClient patientActionClient =
                        provider.GetRequiredService<IPatientActionClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                ActionPreview actionPreview = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The Guid is not validated here, so Guid.Empty reaches the client like any
                    // other id.
                    ApiResult<ActionPreview> ret = await patientActionClient.GetPatientActionPreview(actionId);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    actionPreview = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetPatientActionPreview success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetPatientActionPreview"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "GetPatientActionPreview", exc, "Noah.Cloud.App.Api GetPatientActionPreview exception."));
                    throw;
                }
                finally
                {
                    // Here too, a preview with status 206 or below 200 is logged as failed but
                    // still returned to the caller.
                    if (null != actionPreview && (200 > actionPreview.HttpStatusCode || 206 == actionPreview.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetPatientActionPreview failed: {actionPreview.HttpStatusCode}"));
                    }
                }
                return actionPreview;
            }
        }
        /// <summary>
        /// Reads one page of setup settings for a patient's legacy id. The page window is set by
        /// skip and take, which are forwarded unchanged.
        /// </summary>
        public async Task<PagedCollectionOfPatientSetup> GetPatientSetupSettings(int legacyId, int skip, int take)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                var patientSetupClient =
                    provider.GetRequiredService<IPatientSetupClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PagedCollectionOfPatientSetup settings = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // Uses IPatientSetupClient, which GetPatientIdentificationsAsync below also
                    // uses, each resolved in its own scope.
                    ApiResult<PagedCollectionOfPatientSetup> ret = await patientSetupClient.GetPatientSetupSettings(legacyId, skip, take);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    settings = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetPatientSetupSettings success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetPatientSetupSettings"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "GetPatientSetupSettings", exc, "Noah.Cloud.App.Api GetPatientSetupSettings exception."));
                    throw;
                }
                finally
                {
                    // Follows the same rule as the other paged reads: the error is logged only for
                    // a non-null page whose status is below 200 or exactly 206.
                    if (null != settings && (200 > settings.HttpStatusCode || 206 == settings.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetPatientSetupSettings failed: {settings.HttpStatusCode}"));
                    }
                }

                return settings;
            }
        }
        /// <summary>
        /// Reads one page of patient identifications for a legacy id through the same setup client
        /// type as GetPatientSetupSettings, with skip and take passed through unchanged.
        /// </summary>
        public async Task<PagedCollectionOfPatientIdentification> GetPatientIdentificationsAsync(int legacyId, int skip, int take)
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                var patientSetupClient =
                    provider.GetRequiredService<IPatientSetupClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                PagedCollectionOfPatientIdentification ids = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // No correlation id is forwarded. The generated token appears only in this
                    // wrapper's metric and log lines.
                    ApiResult<PagedCollectionOfPatientIdentification> ret = await patientSetupClient.GetPatientIdentificationsAsync(legacyId, skip, take);
                    long elapsedMs = sw.ElapsedMilliseconds;
                    ids = ret?.Result;
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetPatientIdentificationsAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetPatientIdentificationsAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "GetPatientIdentificationsAsync", exc, "Noah.Cloud.App.Api GetPatientIdentificationsAsync exception."));
                    throw;
                }
                finally
                {
                    // A page returned with status 206 produces this error and is still returned,
                    // so callers that need a complete page must check the status themselves.
                    if (null != ids && (200 > ids.HttpStatusCode || 206 == ids.HttpStatusCode))
                    {
                        Log.Error(FormatCorrelationExceptionLogMessage(null, correlationToken, "", null,
                            $"Noah.Cloud.App.Api GetPatientIdentificationsAsync failed: {ids.HttpStatusCode}"));
                    }
                }

                return ids;
            }

        }

        /// <summary>
        /// Gets the list of company ids for the current user. No id argument is sent, so which user
        /// is meant depends on the client's own context.
        /// </summary>
        public async Task<ICollection<int>> GetCompanyForUserAsync()
        {
            using (IServiceScope serviceScope = Startup.ServiceProvider.CreateScope())
            {
                IServiceProvider provider = serviceScope.ServiceProvider;
                var companyClient =
                        provider.GetRequiredService<ICompanyClient>();

                string correlationToken = XCorrelationToken();
                Stopwatch sw = null;
                List<int> returnValue = null;
                try
                {
                    sw = Stopwatch.StartNew();
                    // The ApiResult carries a List<int>, which the method later returns typed as
                    // ICollection<int>.
                    ApiResult<List<int>> ret = await companyClient.GetCompanyForUserAsync();
                    long elapsedMs = sw.ElapsedMilliseconds;
                    returnValue = ret?.Result;
                    // A status of 400 or above records "failure", but whatever list came back,
                    // possibly null, is still returned.
                    if (ret.HttpStatusCode < 400)
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "success");
                        Log.Info(FormatCorrelationLogMessage(sw, correlationToken, "Noah.Cloud.App.Api GetCompanyForUserAsync success."));
                    }
                    else
                    {
                        SetApiCallMetrics(correlationToken, elapsedMs, "failure");
                        Log.Error(FormatCorrelationLogMessage(sw, correlationToken, "GetCompanyForUserAsync"));
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(FormatCorrelationExceptionLogMessage(sw, correlationToken, "GetCompanyForUserAsync", exc, "Noah.Cloud.App.Api GetCompanyForUserAsync exception."));
                    throw;
                }
                // Unlike the other methods that return a value, this one has no finally check of a
                // model status, so the only error lines come from the failure branch and the
                // catch. The result is null when the ApiResult has none.
                return returnValue;
            }

        }
    }
}
