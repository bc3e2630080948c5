/*
 * Turns an exception thrown by a controller action into a 400 response with a JSON error body. The
 * body holds the exception's message, source, stack trace and full type name.
 */
using System;
using System.Data.SqlTypes;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;
using Privevex.Noah.Common;
using Privevex.Noah.Public.Model;
using log4net;

namespace Privevex.Noah.Api.Web.Controllers
{
    public class NoahMobileExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(System.Web.Http.Filters.HttpActionExecutedContext actionExecutedContext)
        {
            // If there is no exception, the response is left alone and only the base handler runs.
            if (actionExecutedContext.Exception != null)
            {
                var mobileException = new MobileApiErrorModel()
                {
                    Message = actionExecutedContext.Exception.Message,
                    Source = actionExecutedContext.Exception.Source,
                    StackTrace = actionExecutedContext.Exception.StackTrace,
                    Type = actionExecutedContext.Exception.GetType().FullName
                };

                // Every exception gets a 400 status, whatever its type; only the reason phrase
                // tells the cases apart.
                actionExecutedContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new ObjectContent<MobileApiErrorModel>(mobileException, new JsonMediaTypeFormatter()),

                    ReasonPhrase = ((actionExecutedContext.Exception as NoahException) != null)
                        ? "NoahException"
                        : "UnhandledException"
                };
            }
            base.OnException(actionExecutedContext);
        }
    }
}
