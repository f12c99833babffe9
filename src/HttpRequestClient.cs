using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;

public class HttpRequestClient {
	bool bError = false;
	/// <summary>
	/// Request state: 1 while a GET is in flight, 2 after success, 3 after an error or
	/// cancellation.
	/// </summary>
	int  nRequestWork = 0;
	bool bConnecting = false;
	UnityEngine.WWWForm wwwForm;
	Hashtable httpHeaders;
	public byte[] responseData;
	public System.Net.DownloadDataCompletedEventHandler downloadDataCompletedDelegate;
	private System.Net.DownloadDataCompletedEventHandler defaultDownloadDataCompletedDelegate;
	
	public HttpRequestClient() {
		wwwForm = new UnityEngine.WWWForm();
		httpHeaders = wwwForm.headers;
	}

	public void addHeader(string fieldName, string value) {
		httpHeaders[fieldName] = value;
	}

	public void addPostField(string fieldName, string value) {
		wwwForm.AddField(fieldName, value);
	}

	public IEnumerator SendGet(string url) {
		bError = false;
		bConnecting = true;
		responseData = null;

		// Replaces the process-wide certificate callback, which then accepts a certificate only
		// when there are no policy errors.
		System.Net.ServicePointManager.ServerCertificateValidationCallback =
		delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
		          System.Security.Cryptography.X509Certificates.X509Chain chain,
		          System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
		WebClient web = new WebClient();
		var it = httpHeaders.GetEnumerator();
		while (it.MoveNext()) {
			web.Headers.Add(it.Key.ToString(),it.Value.ToString());
		}
		// The default handler is added first, so it sets responseData and the state before any
		// caller-supplied handler runs.
		web.DownloadDataCompleted += new DownloadDataCompletedEventHandler(DefaultDownloadDataCompletedDelegate);
		if (downloadDataCompletedDelegate != null) {
			web.DownloadDataCompleted += downloadDataCompletedDelegate;
		}
		nRequestWork = 1;
		web.DownloadDataAsync(new System.Uri(url));

		// Yields once per frame until the completion handler sets the state to 2 or 3.
		do {
			yield return null;
		}
		while (nRequestWork != 2 && nRequestWork != 3);
		web.Dispose();

		// A reported success with no data still counts as an error.
		if (!isError() && responseData == null) {
			bError = true;
		}
		
		bConnecting = false;
	}

	public IEnumerator SendPost(string url, byte[] bodyData) {
		bError = false;
		bConnecting = true;
		responseData = null;
		
		// Without a body, the fields added with addPostField are sent.
		WWW www = new WWW(url, bodyData ?? wwwForm.data, httpHeaders);
		yield return www;
		if (www.error == null) {
			responseData = www.bytes;
		} else {
			bError = true;
		}

		if (!isError() && responseData == null) {
			bError = true;
		}

		bConnecting = false;
	}

	private void DefaultDownloadDataCompletedDelegate(object sender, System.Net.DownloadDataCompletedEventArgs e) {
		if (e.Error != null || e.Cancelled) {
			bError = true;
			nRequestWork = 3;
		} else {
			responseData = e.Result;
			nRequestWork = 2;
		}
	}

	public bool isError() {
		return bError;
	}
	
	public bool isConnecting() {
		return bConnecting;
	}

	public static void setEnableLogging(bool flag) {
	}

	public static void RemoveAllCachedResponses() {
	}
}
