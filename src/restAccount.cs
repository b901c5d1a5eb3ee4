using BestHTTP;
using System;
using System.Text;
using ElRaccoone.Promises;
using UnityEngine;
public class restAccount : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it stays null until some instance has woken; the last instance to wake
	/// wins.
	/// </summary>
	public static restAccount raccount = null;

	private void Awake() {
		raccount = this;
	}

	void Start () {
		
	}

	delegate void callbackLoginForAgentServer(HTTPResponse _response);
	/// <summary>
	/// Resolves in two cases: a 200 body containing sessionToken, or a 202 body containing id and
	/// iv, which is passed through unchanged. Callers must inspect the result to tell the two
	/// apart.
	/// </summary>
	public  Promise<JSONObject> LoginForAgentServer(string auth, string id)
	{
		return new Promise<JSONObject>((resolve, reject) => {
			_loginForAgentServer(auth, id, delegate(HTTPResponse _response)
            {
				// A null response means the request produced no HTTP response at all; it is
				// reported as "503" so every rejection carries a status-like message.
				if(_response == null)
                {
					reject(new Exception("503"));
					return;
				}
				if (_response.IsSuccess && _response.StatusCode == 200)
				{
					JSONObject _result = new JSONObject(_response.DataAsText);
					// The device id is stored before the sessionToken check, so it is kept even
					// when this 200 is then rejected. With id "x@y" the key becomes
					// "x%40y_newDeviceId".
					if(_result.HasField("newDeviceId"))
                    {
						PlayerPrefs.SetString(WebSocketSharp.Net.HttpUtility.UrlEncode(id) + "_newDeviceId", Format.ToString(_result["newDeviceId"]));
					}
					if (_result.HasField("sessionToken"))
					{
						resolve(_result);
					}
					else
					{
						// A 200 without sessionToken rejects with the message "200".
						reject(new Exception(_response.StatusCode.ToString()));
					}
                }
				else if(_response.StatusCode == 202 && new JSONObject(_response.DataAsText).HasField("id") && new JSONObject(_response.DataAsText).HasField("iv"))
				{
					resolve(new JSONObject(_response.DataAsText));
				}
				else
				{
					JSONObject _result = new JSONObject(_response.DataAsText);
					// For 462 the server may still issue a device id; saving it lets the next
					// login append new_device before this call rejects.
					if(_response.StatusCode == 462)
                    {
						if (_result.HasField("newDeviceId"))
						{
							PlayerPrefs.SetString(WebSocketSharp.Net.HttpUtility.UrlEncode(id) + "_newDeviceId", Format.ToString(_result["newDeviceId"]));
						}
					}
					reject(new Exception(_response.StatusCode.ToString()));
				}			
			});
		});
	}

	private void _loginForAgentServer(string auth, string id, callbackLoginForAgentServer _callLoginDele)
	{		
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/agent/{AGENTKEY}/account/login".Replace("{AGENTKEY}", Format.ToString(Global.@global.websiteConfig["agentKey"]));
		// This adds the "?" that starts the query string, so it must come before the "&"
		// parameters below. The value is false only when agentKey is exactly "bot".
		_targetURL += Format.ToString(Global.@global.websiteConfig["agentKey"]) == "bot" ? "?hashed_secret=false" : "?hashed_secret=true";
		// The stored device id is appended as saved, without further encoding.
		string _newDeviceId = PlayerPrefs.GetString(WebSocketSharp.Net.HttpUtility.UrlEncode(id) + "_newDeviceId");
		if(!string.IsNullOrEmpty(_newDeviceId))
        {
			_targetURL += "&new_device=" + _newDeviceId;
		}

		if (Application.platform == RuntimePlatform.Android)
        {			
			_targetURL += "&platform=mobile,android";			
		}
		
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Post, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callLoginDele(resp);
		});
		request.SetHeader("Content-Type", "application/json");
		// auth is placed verbatim after "Basic ", so the caller must supply it already encoded.
		request.SetHeader("Authorization", "Basic " + auth);
		request.Send();
	}
  
	delegate void callbackAuthroizeForAgentServer(HTTPResponse _response);
	/// <summary>
	/// Exchanges the sessionToken obtained from login; any 200 body resolves, without field checks.
	/// </summary>
	public Promise<JSONObject> AuthorizeForAgentServer(string sessionToken)
    {
		return new Promise<JSONObject>((resolve, reject) => {
			_authorizeForAgentServer(sessionToken, delegate (HTTPResponse _response)
			{
				if (_response == null)
				{
					reject(new Exception("503"));
					return;
				}
				if (_response.IsSuccess && _response.StatusCode == 200)
				{
					JSONObject _result = new JSONObject(_response.DataAsText);
					resolve(_result);
				}
				else
				{					
					reject(new Exception(_response.StatusCode.ToString()));
				}
			});
		});
	}

	private void _authorizeForAgentServer(string sessionToken, callbackAuthroizeForAgentServer _callAuthorizeDele)
    {
		// The whole redirect URI is URL-encoded afterwards, so its own "?" and "&" stay inside the
		// redirect_uri value instead of splitting the outer query.
		string _redirect_uri = Format.ToString(Global.@global.skinInfo["host"]) + "/frontend/login?agent_number=" + Format.ToInt(Global.@global.websiteConfig["agentNumber"]);
		if (Application.platform == RuntimePlatform.Android)
		{			
			_redirect_uri += "&platform=mobile,android";
		}
		_redirect_uri = WebSocketSharp.Net.HttpUtility.UrlEncode(_redirect_uri);

		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/agent/{AGENTKEY}/authorize".Replace("{AGENTKEY}", Format.ToString(Global.@global.websiteConfig["agentKey"]));
		_targetURL += "?client_id=kool";
		_targetURL += "&redirect_uri=" + _redirect_uri;
		_targetURL += "&response_type=code";
		// state is sent with an empty value.
		_targetURL += "&state=";
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Get, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callAuthorizeDele(resp);
		});

		request.SetHeader("Content-Type", "application/json");
		request.SetHeader("Authorization", "Bearer " + sessionToken);
		request.Send();
	}
	
	delegate void CallbackSetProfile(HTTPResponse _response);
	/// <summary>
	/// Sends param as the JSON body of a PUT and resolves with the server's 200 response body.
	/// </summary>
	public Promise<JSONObject> SetProfile(JSONObject param)
    {
		return new Promise<JSONObject>((resolve, reject) => {
			_SetProfile(param,
			 delegate (HTTPResponse _response)
			 {
				 if (_response == null)
				 {
					 reject(new Exception("503"));
					 return;
				 }
				 if (_response.IsSuccess && _response.StatusCode == 200)
				 {
					 JSONObject _result = new JSONObject(_response.DataAsText);
					 resolve(_result);
				 }
				 else
				 {
					 reject(new Exception(_response.StatusCode.ToString()));
				 }
			 });
		});
	}

	private void _SetProfile(JSONObject param, CallbackSetProfile _callbackSetProfileDele)
	{
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/frontend/profile";
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Put, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callbackSetProfileDele(resp);
		});

		request.SetHeader("Content-Type", "application/json");
		// The body is the UTF-8 bytes of param's JSON text.
		request.RawData = Encoding.UTF8.GetBytes(param.ToString());
		request.SetHeader("Authorization", "Bearer " + Global.@global.internalToken);
		request.Send(); 
	}

	delegate void CallbackGetProfile(HTTPResponse _response);
	public Promise<JSONObject> getProfile()
    {
		return new Promise<JSONObject>((resolve, reject) => {
			_GetProfile(
			 delegate (HTTPResponse _response)
			 {
				 if (_response == null)
				 {
					 reject(new Exception("503"));
					 return;
				 }
				 if (_response.IsSuccess && _response.StatusCode == 200)
				 {
					 JSONObject _result = new JSONObject(_response.DataAsText);
					 resolve(_result);
				 }
				 else
				 {
					 reject(new Exception(_response.StatusCode.ToString()));
				 }
			 });
		});
	}

	private void _GetProfile(CallbackGetProfile _callbackGetProfileDele)
	{
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/frontend/profile";
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Get, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callbackGetProfileDele(resp);
		});

		request.SetHeader("Content-Type", "application/json");		
		// Unlike the other calls, the scheme prefix comes from Common.getOauthTokenType(false).
		// internalToken is appended directly, so that prefix must include any separating space.
		request.SetHeader("Authorization", Common.getOauthTokenType(false) + Global.@global.internalToken);
		request.Send(); 
	}

	delegate void CallBackLogOut(HTTPResponse _response);
	public Promise<JSONObject> LogOut()
	{
		return new Promise<JSONObject>((resolve, reject) => {
			_LogOut(
				delegate (HTTPResponse _response)
				{
					// The loading spinner is turned off first, so it stops on every outcome,
					// including a null response.
					CommonUiLoading.loading.spinOff();
					if (_response == null)
					{					
						reject(new Exception("503"));
						return;
					}
					if (_response.IsSuccess && _response.StatusCode == 200)
					{					
						JSONObject _result = new JSONObject(_response.DataAsText);	
						resolve(_result);
					}
					else
					{
						reject(new Exception(_response.StatusCode.ToString()));
					}
				});
		});
	}

	private void _LogOut(CallBackLogOut _callBackLogOut)
	{
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/frontend/logout";
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Post, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callBackLogOut(resp);
		});

		request.SetHeader("Content-Type", "application/json");
		request.SetHeader("Authorization", "Bearer " + Global.@global.internalToken);
		request.Send();
	}

	delegate void CallBackPostwTermsAndConditions(HTTPResponse _response);
	/// <summary>
	/// Confirms the terms for token_ using internalToken; resolves with the 200 body.
	/// </summary>
	public Promise<JSONObject> postTermsAndConditions(string token_)
	{
		return new Promise<JSONObject>((resolve, reject) => {
			_postwTermsAndConditions(token_,
				delegate(HTTPResponse _response)
				{
					if (_response == null)
					{					
						reject(new Exception("503"));
						return;
					}
					if (_response.IsSuccess && _response.StatusCode == 200)
					{					
						JSONObject _result = new JSONObject(_response.DataAsText);
						resolve(_result);
					}
					else
					{
						reject(new Exception(_response.StatusCode.ToString()));
					}
				});
		});
	}

	delegate void CallBackPostVerifyOTP(HTTPResponse _response);	
	private void _postwTermsAndConditions(string token_, CallBackPostwTermsAndConditions _callBackPostwTermsAndConditions)
	{
		// token_ is inserted into the path unencoded.
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/frontend/terms-and-conditions/{TOKEN}/confirm".Replace("{TOKEN}", token_);
	
		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Post, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callBackPostwTermsAndConditions(resp);
		});

		request.SetHeader("Content-Type", "application/json");
		request.SetHeader("Authorization", "Bearer " + Global.@global.internalToken);
		request.Send();
	}

	/// <summary>
	/// infoForOTP must carry idForOTP, ivForOTP, idFromLogin and auth; each is read with
	/// Format.ToString.
	/// </summary>
	public Promise<JSONObject> postVerifyOTP(string inputOTPValue, JSONObject infoForOTP)
	{
		return new Promise<JSONObject>((resolve, reject) => {
			_postVerifyOTP(inputOTPValue, infoForOTP,
				delegate(HTTPResponse _response)
				{
					if (_response == null)
					{					
						reject(new Exception("503"));
						return;
					}
					if (_response.IsSuccess && _response.StatusCode == 200)
					{					
						JSONObject _result = new JSONObject(_response.DataAsText);				
						resolve(_result);
					}
					else
					{
						reject(new Exception(_response.StatusCode.ToString()));
					}
				});
		});
	}

	private void _postVerifyOTP(string _inputOTPValue, JSONObject infoForOTP, CallBackPostVerifyOTP _callback)
	{
		string _targetURL = Format.ToString(Global.@global.skinInfo["host"]) + "/agent/{AGENTKEY}/account/verify-otp".Replace("{AGENTKEY}", Format.ToString(Global.@global.websiteConfig["agentKey"]));
		// Same hashed_secret rule as login: false only for agentKey "bot".
		_targetURL += Format.ToString(Global.@global.websiteConfig["agentKey"]) == "bot" ? "?hashed_secret=false" : "?hashed_secret=true";

		JSONObject _param = new JSONObject();
		_param.AddField("otp", _inputOTPValue);
		_param.AddField("id", Format.ToString(infoForOTP["idForOTP"]));
		_param.AddField("iv", Format.ToString(infoForOTP["ivForOTP"]));

		// The device id is looked up under the same key login writes. idFromLogin must therefore
		// equal the id given to LoginForAgentServer, or no new_device is sent.
		string _newDeviceId = PlayerPrefs.GetString(WebSocketSharp.Net.HttpUtility.UrlEncode(Format.ToString(infoForOTP["idFromLogin"])) + "_newDeviceId");
		if (!string.IsNullOrEmpty(_newDeviceId))
		{
			_param.AddField("new_device", _newDeviceId);
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			// Here the platform goes in the JSON body, whereas login puts it in the query string.
			_param.AddField("platform", "mobile,android");
		}

		HTTPRequest request = new HTTPRequest(new Uri(_targetURL), HTTPMethods.Post, delegate (HTTPRequest req, HTTPResponse resp)
		{
			_callback(resp);
		});
		request.SetHeader("Content-Type", "application/json");
		// Uses the same Basic credentials as login, taken from infoForOTP["auth"].
		request.SetHeader("Authorization", "Basic " + Format.ToString(infoForOTP["auth"]));
		request.RawData = Encoding.UTF8.GetBytes(_param.ToString());
		request.Send();
	}
}
