/*
 * Registers this HTTP module when the application starts, unless the
 * "ChartDirectorRegisterHttpModule" app setting is "0" or "false". Once registered, each request
 * is offered to Internal.ImageStore at the AcquireRequestState stage, with its request, response
 * and session. If ImageStore reports that it handled the request, the rest of the pipeline is
 * skipped.
 */
[assembly: System.Web.PreApplicationStartMethod(typeof(ChartDirector.ChartImageStream), "Register")]

namespace ChartDirector
{
	using System;
	using System.Web;
	using System.Web.Configuration;
	using System.Reflection;

	public class ChartImageStream: IHttpModule
	{
		public static void Register() {
			string registerSetting = 
			  WebConfigurationManager.AppSettings.Get("ChartDirectorRegisterHttpModule");
			if (registerSetting != null) {
				// The comparison ignores case. A missing setting, or any other value such as "1"
				// or an empty string, still registers the module.
				if (registerSetting == "0" || String.Compare(registerSetting, "false", true) == 0)
				{
					return;
				}
			}
			// Any exception from lookup or invocation is swallowed, so application start continues
			// without the module.
			try {
				MethodInfo registerModuleMethod = typeof(HttpApplication).GetMethod(
				  "RegisterModule", new Type[]{typeof(Type)});
				if (null != registerModuleMethod) {
					registerModuleMethod.Invoke(null, new object[] {typeof(ChartImageStream)});
				} else {
					string ty = "Microsoft.Web.Infrastructure.DynamicModuleHelper." +
						"DynamicModuleUtility, Microsoft.Web.Infrastructure";
					// Tries the short assembly name first, then the fully qualified name. If
					// neither resolves, registration is silently skipped.
					Type moduleUtilityType = Type.GetType(ty);
					if (null == moduleUtilityType)
					{
					   moduleUtilityType = Type.GetType(ty + ", Version=1.0.0.0, " +
						  "Culture=neutral, PublicKeyToken=31bf3856ad364e35");
					   if (null == moduleUtilityType) {
						  return;
					   }
					}
					registerModuleMethod = moduleUtilityType.GetMethod("RegisterModule",
						new Type[]{typeof(Type)});
					if (null != registerModuleMethod) {
					  registerModuleMethod.Invoke(null, new object[] {typeof(ChartImageStream)});
					}
				}
			} catch (Exception) {
			}
		}
		public void Init(HttpApplication app) {
			app.AcquireRequestState += new EventHandler(this.OnAcquireRequestState);
		}
		public void Dispose() {
		}
		public void OnAcquireRequestState(Object s, EventArgs e) {
			HttpApplication app = s as HttpApplication;
			if (app == null)
			{
				return;
			}
			HttpRequest request = null;
			HttpResponse response = null;
			System.Web.SessionState.HttpSessionState sessionState = null;
			// Reading context members can throw. The request then proceeds normally, untouched by
			// this module.
			try {
				HttpContext context = app.Context;
				request = context.Request;
				response = context.Response;
				sessionState = context.Session;
			} catch {
				return;
			}
			if (request != null && response != null && Internal.ImageStore.TryHandleRequest(
					Internal.ImageStore.getHttpRequest(request), Internal.ImageStore.getHttpResponse(response),
					Internal.ImageStore.getHttpSession(sessionState)))
			{
				// Ends the pipeline early so that no later handler writes to the same response.
				app.CompleteRequest();
			}
		}
	}
}
