/*
 * Wraps an Android Java plugin for login state and builds Graph API requests over
 * HttpRequestClient. init must run first, because every other plugin call uses the static object
 * it creates. SendHttpRequest is a coroutine: it adds format and the token to the caller's table,
 * builds a GET query or a multipart POST body, and waits for the client. It then stores the
 * response text in responseJsonData and sets the flag read by isError.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Collections.Generic;

public class Facebook {
	public enum LoginStatus {
		None = 0,
		Start,
		Login,
		Error,
		Cancel,
		Logout,
	};

	bool bError = false;
	public string responseJsonData;

	private const string graphBaseUrl = "https://graph.facebook.com/";
	public const int HTTP_REQUEST_TYPE_GET = 1;
	public const int HTTP_REQUEST_TYPE_POST = 2;

	private static AndroidJavaObject facebookPlugin = null;

	/// <summary>
	/// The plugin is created only once per process, so later calls with another appId are ignored.
	/// </summary>
	public void init(string appId, string recvGameObjectName) {
		if (facebookPlugin == null) {
			facebookPlugin = new AndroidJavaObject("jp.co.meldavel.facebookplugin.FacebookPlugin");
			facebookPlugin.CallStatic("init", appId);
		}
	}

	public void login(bool bWrite) {
		facebookPlugin.CallStatic("login", bWrite);
	}

	public void logout() {
		facebookPlugin.CallStatic("logout");
	}

	/// <summary>
	/// Values 1 to 5 map to Start through Logout; any other value, including 0, maps to Error, so
	/// None is never returned.
	/// </summary>
	public LoginStatus getLoginWork() {
		int nRet = facebookPlugin.CallStatic<int>("getLoginWork");
		if(nRet == 1){
			return LoginStatus.Start;
		}else if(nRet == 2){
			return LoginStatus.Login;
		}else if(nRet == 3){
			return LoginStatus.Error;
		}else if(nRet == 4){
			return LoginStatus.Cancel;
		}else if(nRet == 5){
			return LoginStatus.Logout;
		}
		return LoginStatus.Error;
	}

	public void SilentLogin() {
	}

	public bool IsLogin() {
		return facebookPlugin.CallStatic<bool>("isLogin");
	}
	
	private string getAccessToken() {
		return facebookPlugin.CallStatic<string>("getAccessToken");
	}

	public IEnumerator SendHttpRequest(string graphPath, Hashtable parameters, int httpRequestType, bool bMultiPartForm = false) {
		bError = false;
		responseJsonData = null;

		// These writes change the caller's Hashtable, which keeps format and access_token after
		// the call.
		parameters["format"] = "json";
		parameters["access_token"] = getAccessToken();

		var url = graphBaseUrl + graphPath;
		
		switch (httpRequestType) {
		case HTTP_REQUEST_TYPE_GET:
			url = url + "?" + encodeUrl(parameters);
			break;
		case HTTP_REQUEST_TYPE_POST:
			break;
		// Any other request type ends the coroutine without a request, leaving the error flag
		// false and responseJsonData null.
		default:
			yield break;
		}

		HttpRequestClient httpRequestClient = new HttpRequestClient();
		
		List<byte> bodyData = null;
		if (httpRequestType == HTTP_REQUEST_TYPE_GET) {
			httpRequestClient.addHeader("Content-Type", "application/x-www-form-urlencoded");
			
		}
		else {
			var boundary = "3i2ndDfv2rTHiSisAbouNdArYfORhtTPEefj3q2f";
			httpRequestClient.addHeader("Content-Type", "multipart/form-data; boundary=" + boundary);

			// Byte-array values are collected here so they can be sent as file parts after the
			// string fields.
			var dataParameters = new Hashtable();
			foreach (DictionaryEntry param in parameters) {
				if (param.Value is byte[]) {
					dataParameters.Add(param.Key, param.Value);
				}
			}

			if (!parameters.ContainsKey("method")) {
				parameters.Add("method", "POST");
			}
			
			if (parameters.ContainsKey("access_token")) {
				parameters["access_token"] =
					UnityEngine.WWW.UnEscapeURL(Convert.ToString(parameters["access_token"]));
			}
			
			bodyData = new List<byte>();

			// Layout: an opening boundary, then each part followed by CRLF, "--", the boundary and
			// CRLF; the last boundary gets "--" before its CRLF to close the body.
			bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
				String.Format("--{0}\r\n", boundary)));
			
			foreach (DictionaryEntry param in parameters) {
				// Only string values become text parts; byte arrays go in the file loop below, and
				// values of other types are dropped.
				if (!(param.Value is string)) {
					continue;
				}
				bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
					String.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
					              Convert.ToString(param.Key),
					              Convert.ToString(param.Value))));
				bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
					String.Format( "\r\n--{0}\r\n", boundary )));
			}
			
			foreach (DictionaryEntry dataParam in dataParameters) {
				bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
					String.Format("Content-Disposition: form-data; filename=\"{0}\"\r\n",
					              Convert.ToString(dataParam.Key))));
				bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
					String.Format("Content-Type: content/unknown\r\n\r\n")));
				bodyData.AddRange(((byte[])dataParam.Value));
				bodyData.AddRange(System.Text.Encoding.UTF8.GetBytes(
					String.Format("\r\n--{0}\r\n", boundary)));
			}
			// Inserts "--" before the final CRLF so that the last boundary becomes the closing
			// one; e.g. the tail "--B\r\n" becomes "--B--\r\n".
			bodyData.InsertRange(bodyData.Count - 2, System.Text.Encoding.UTF8.GetBytes("--"));
			
		}

		switch (httpRequestType) {
		case HTTP_REQUEST_TYPE_GET:
			MCCoroutineObject.ExecCoroutine( httpRequestClient.SendGet(url) );
			break;
		case HTTP_REQUEST_TYPE_POST:
			MCCoroutineObject.ExecCoroutine( httpRequestClient.SendPost(url, bodyData.ToArray()) );
			break;
		}
		
		// The request runs in its own coroutine, so this loop polls the client once per frame
		// until its connecting flag is false.
		while (httpRequestClient.isConnecting()) {
			yield return null;
		}

		bError = httpRequestClient.isError();
		
		if (httpRequestClient.responseData != null) {
			responseJsonData = System.Text.Encoding.UTF8.GetString( httpRequestClient.responseData );
		}

		if (isError()) {
			yield break;
		}

		if (httpRequestClient.responseData == null) {
			bError = true;
			yield break;
		}
		
		responseJsonData = System.Text.Encoding.UTF8.GetString(httpRequestClient.responseData);
		if (responseJsonData == null) {
			bError = true;
			yield break;
		}
		
		// A JSON object with an error key counts as a failure even when the transport succeeded.
		var decodedResponseJsonData = MiniJSON.JsonDecode(responseJsonData);
		if (decodedResponseJsonData is Hashtable) {
			var table = (Hashtable)decodedResponseJsonData;
			if(table.ContainsKey("error")){
				bError = true;
				yield break;
			}
		}
	}

	public bool isError() {
		return bError;
	}

	/// <summary>
	/// Joins escaped key=value pairs with "&amp;" in Hashtable enumeration order; a null table
	/// gives an empty string.
	/// </summary>
	public static string encodeUrl(Hashtable parameters) {
		if (parameters == null) {
			return "";
		}

		var sb = new StringBuilder();

		var first = true;
		foreach (DictionaryEntry param in parameters) {
			if (first) { first = false; }
			else { sb.Append("&"); }
			sb.Append(UnityEngine.WWW.EscapeURL(param.Key.ToString()) + "=" + UnityEngine.WWW.EscapeURL(param.Value.ToString()));
		}

		return sb.ToString();
	}

	public static void SetEnableLogging(bool flag) 
	{
	}
}
