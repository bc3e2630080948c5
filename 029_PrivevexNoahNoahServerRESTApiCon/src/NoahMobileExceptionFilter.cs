/*
 * Turns any exception that escapes a controller action into a 400 Bad Request whose JSON body
 * carries the exception's message, source, stack trace and full type name, with the reason phrase
 * telling NoahException apart from every other type.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web.Http.Filters;
using Privevex.Noah.NoahServerRESTApi.Model;
using Privevex.Noah.NoahServerRESTModel;
using log4net;
using Privevex.Noah.NoahServerRESTModel.Infrastructure;
using Privevex.Noah.NoahServerRESTModel.Exceptions;

namespace Privevex.Noah.NoahServerRESTApi.Controllers
{
    public class NoahMobileExceptionFilter : ExceptionFilterAttribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null)
            {
                // Only the outermost exception is copied; its inner exceptions do not appear in
                // the body.
                var exceptionResponce = new ExceptionResponce()
                {
                    Message = actionExecutedContext.Exception.Message,
                    Source = actionExecutedContext.Exception.Source,
                    StackTrace = actionExecutedContext.Exception.StackTrace,
                    Type = actionExecutedContext.Exception.GetType().FullName
                };

                // Every exception gets 400. The as test also matches subclasses of NoahException,
                // so those get the reason NoahException too, while anything else, such as an
                // ArgumentException from Enum.Parse, gets UnhandledException.
                actionExecutedContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new ObjectContent<ExceptionResponce>(exceptionResponce, new JsonMediaTypeFormatter()),

                    ReasonPhrase = ((actionExecutedContext.Exception as NoahException) != null)
                        ? "NoahException"
                        : "UnhandledException"
                };
            }
            // The base call runs after Response is set, so the error response built here is the
            // one that is sent.
            base.OnException(actionExecutedContext);
        }
    }
}
