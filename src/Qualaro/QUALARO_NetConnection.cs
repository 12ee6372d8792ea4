using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Qualaro.Unity;

namespace Qualaro
{
	namespace Unity
	{
		namespace Net
		{
			public partial class QUALARO_NetConnection
			{
				public enum RequestType
				{
					GET,
					POST,
				}
				/// <summary>
				/// Result of the last request. The constructor sets SUCCESS, so isSuccess reads
				/// true until a request finishes some other way.
				/// </summary>
				private enum ResultType
				{
					SUCCESS,
					FAILURE,
					TIMEOUT,
					NOT_REACHABLE,
				}
				
				public enum EventType
				{
					PROGRESS,
					FINISHED,
				}
				
				private MonoBehaviour _behaviour;
				private RequestType _requestType;
				private ResultType _result;
				private string _url;
				private WWW _www;
				private WWWForm _form;
				private Dictionary<string, string> _headers;
				/// <summary>
				/// Key/value pairs sent as form fields on POST or as a query string on GET. AddData
				/// keeps one value per key.
				/// </summary>
				private Dictionary<string, string> _data;
				/// <summary>
				/// Seconds before CheckTimeout gives up, 30 by default. Zero or less turns the
				/// overall limit off, though the stall and reachability checks still apply.
				/// </summary>
				private float _timeout;

				public delegate void QUALARO_NetConnectionDelegate( EventType type, QUALARO_NetConnection target );
				
				private QUALARO_NetConnectionDelegate _callback;
				
				/// <summary>
				/// Set by CheckTimeout when it stops waiting early. _notConnect additionally marks
				/// a stall of five seconds with no change in progress.
				/// </summary>
				private bool _disposeFlag;
				private bool _notConnect;

				/// <summary>
				/// Cache for responseJsonObject. Request clears it so that a new response is parsed
				/// again.
				/// </summary>
				private JsonData _responseJsonObject;
				
				/// <summary>
				/// Set by AddRequestQueue. It makes Disconnect also abort the connect manager.
				/// </summary>
				private bool _useQueue;

				public QUALARO_NetConnection( string url )
				{
					this._url = url;
					this._result = ResultType.SUCCESS;
					this._requestType = RequestType.GET;
					this._headers = new Dictionary<string, string>();
					this._data = new Dictionary<string, string>();
					_form = new WWWForm();
					this._timeout = 30.0f;
					this._disposeFlag = false;
					this._notConnect = false;
					this._responseJsonObject = null;
				}

				/// <summary>
				/// Tag carried for the caller. QUALARO_ResourceLoader reads it to decide how to
				/// convert the response.
				/// </summary>
				public ResourceType resourceType
				{
					get;
					set;
				}

				/// <summary>
				/// Builds a connection without starting it, and a null param adds no data. Request
				/// or AddRequestQueue must still be called.
				/// </summary>
				public static QUALARO_NetConnection	Create( RequestType type, string url, Dictionary<string, string> param, QUALARO_NetConnectionDelegate callback )
				{
					QUALARO_NetConnection nc = new QUALARO_NetConnection( url );
					nc.requestType = type;
					nc.AddData( param );
					nc.callback = callback;
					
					return nc;
				}

				public string url
				{
					get
					{
						return this._url;
					}
					set
					{
						this._url = value;
					}
				}
				public RequestType requestType
				{
					get
					{
						return this._requestType;
					}
					set
					{
						this._requestType = value;
					}
				}
				public MonoBehaviour behaviour
				{
					get{ return this._behaviour; }
					set{ this._behaviour = value; }
				}
				public Dictionary<string,string> Headers
				{
					get{ return this._headers; }
					set{ this._headers = value; }
				}
				public WWW www
				{
					get{ return this._www; }
				}
				public WWWForm form
				{
					get{ return this._form; }
				}
				/// <summary>
				/// False until a WWW exists, and false again after a non-success result, because
				/// those paths set the WWW to null.
				/// </summary>
				public bool isComplete
				{
					get
					{
						if( this._www == null ){ return false; }
						return this._www.isDone;
					}
				}
				public bool isSuccess
				{
					get
					{
						return this._result == ResultType.SUCCESS;
					}
				}
				public bool isFailure
				{
					get
					{
						return this._result == ResultType.FAILURE;
					}
				}
				public bool isTimeout
				{
					get
					{
						return this._result == ResultType.TIMEOUT;
					}
				}
				public bool isNotReachable
				{
					get
					{
						return this._result == ResultType.NOT_REACHABLE;
					}
				}
				
				public float timeout
				{
					get
					{
						return this._timeout;
					}
					set
					{
						this._timeout = value;
					}
				}
				public QUALARO_NetConnectionDelegate callback
				{
					get
					{
						return this._callback;
					}
					set
					{
						this._callback = value;
					}
				}
				public string responseText
				{
					get
					{
						if( this._www == null )
						{
							return string.Empty;
						}
						return this._www.text;
					}
				}
				/// <summary>
				/// Parses on the first read after each Request. If there is no response or the text
				/// is not valid JSON, the value stays null and later reads retry the parse.
				/// </summary>
				public JsonData responseJsonObject
				{
					get
					{
						if( this._responseJsonObject == null )
						{
							_ParseResponse();
						}
						return this._responseJsonObject;
					}
				}
				/// <summary>
				/// Uses Dictionary.Add, so adding a header name twice throws. RequestCoroutine
				/// later writes form headers by index instead.
				/// </summary>
				public void AddHeader(string headerName, string value)
				{
					this._headers.Add(headerName, value);
				}
				/// <summary>
				/// A repeated key replaces the earlier value rather than throwing.
				/// </summary>
				public void AddData( string key, string value )
				{
					if( this._data.ContainsKey( key ) )
					{
						this._data[key] = value;
					}
					else
					{
						this._data.Add(key, value);
					}
				}
				public void AddData( Dictionary<string,string> data )
				{
					if( data == null ){ return; }
					
					foreach( KeyValuePair<string, string> nameAndValue in data )
					{
						AddData( nameAndValue.Key, nameAndValue.Value );
					}
				}
				/// <summary>
				/// Binary parts go straight into the form, so they are only sent with POST; the GET
				/// path never uses the form.
				/// </summary>
				public void AddBinaryData( string fieldName, byte[] contents )
				{
					_form.AddBinaryData(fieldName, contents);
				}
				public void AddBinaryData( string fieldName, byte[] contents, string fileName )
				{
					_form.AddBinaryData(fieldName, contents, fileName);
				}
				public void AddBinaryData( string fieldName, byte[] contents, string fileName, string mimeType )
				{
					_form.AddBinaryData(fieldName, contents, fileName, mimeType);
				}
				
				/// <summary>
				/// Stores the parsed JSON before the command lookup. A missing command key
				/// therefore throws KeyNotFoundException and returns false while the object stays
				/// set. Any exception, including one from a null WWW, is caught here.
				/// </summary>
				private bool _ParseResponse()
				{
					try
					{
						this._responseJsonObject = JsonMapper.ToObject( this._www.text );
						if( this._data["command"].Equals( "execLogin" ) )
						{
						}
					}
					catch( Exception )
					{
						return false;
					}
					
					return true;
				}
				
				private void _DispatchEvent( EventType type )
				{
					if( this._callback != null )
					{
						this._callback( type, this );
					}
				}

				/// <summary>
				/// Hands the connection to QualaroUnity.connectManager instead of starting it here.
				/// </summary>
				public void AddRequestQueue()
				{
					this._useQueue = true;
					
					QualaroUnity.connectManager.AddRequest( this );
				}
				
				/// <summary>
				/// Falls back to QualaroUnity.instance to run the coroutine when no behaviour is
				/// given. Clears any cached parsed JSON from a previous response.
				/// </summary>
				public void Request(MonoBehaviour behaviour=null)
				{
					this._behaviour = behaviour;
					if( this._behaviour == null )
					{
						this._behaviour = QualaroUnity.instance;
					}	
					
					this._responseJsonObject = null;
					
					this._behaviour.StartCoroutine( RequestCoroutine() );
				}
				
				/// <summary>
				/// Only releases the WWW; the reference and the result are kept.
				/// </summary>
				public void Dispose()
				{
					if( this._www != null )
					{
						this._www.Dispose();
					}
				}
				
				private bool _isConnect;
				private int _connectCount;
				private bool _isLocal;
				private IEnumerator RequestCoroutine()
				{
					// Form fields are built from _data at request time, so AddData calls made
					// after Request do not reach this request. Null keys or values are skipped.
					if( this._requestType == RequestType.POST )
					{
						foreach( KeyValuePair<string, string> nameAndValue in this._data )
						{
							if( nameAndValue.Key == null ) continue;
							if( nameAndValue.Value == null ) continue;
							
							this._form.AddField(nameAndValue.Key, nameAndValue.Value);
						}

						// Copies the headers the form needs, such as its content type, over any
						// entries in _headers with the same name.
						foreach( KeyValuePair<string, string> nameAndValue in _form.headers )
						{
							_headers[Convert.ToString( nameAndValue.Key )] = Convert.ToString( nameAndValue.Value );
						}
						
						this._www = new WWW( this._url, this._form.data, this._headers );
					}
					else if( this._requestType == RequestType.GET )
					{
						string strData = string.Empty;
						
						// Joins the pairs into a query string: a=1 and b=2 give "a=1&b=2", and the
						// URL becomes url?a=1&b=2. This rewrites _url, so the url property shows
						// the full query afterwards.
						foreach( KeyValuePair<string, string> nameAndValue in this._data )
						{
							if( strData.Equals(string.Empty) == false )
							{
								strData += "&";
							}
							strData = strData + nameAndValue.Key + "=" + nameAndValue.Value;
						}
						if( string.IsNullOrEmpty( strData ) == false )
						{
							this._url = this._url + "?" + strData;
						}
						this._www = new WWW( this._url, null, this._headers );
					}
	
					// Any URL that does not start with "http", such as a file path, is treated as
					// local and skips the timeout watch.
					if( this._url.StartsWith( "http") == false )
					{
						_isLocal = true;
					}
					else
					{
						_isLocal = false;
					}

					
					_isConnect = true;
					// Each Request bumps the count, and CheckTimeout stops watching once the count
					// no longer matches its own, so a newer Request ends the older wait loop; the
					// older request then ends without a result, the newer one reports.
					int connectCount = ++this._connectCount;
					if( _isLocal == false )
					{
						yield return this._behaviour.StartCoroutine( CheckTimeout( connectCount ) );
					}
					else
					{
						yield return this._www;
					}
					if( connectCount != this._connectCount ) yield break;

					if( _isLocal == true )
					{
						this._result = ResultType.SUCCESS;
					}
					else if( this._notConnect == true )
					{
						this._result = ResultType.NOT_REACHABLE;
						this.Disconnect();
						this._www = null;
					}
					else if( this._disposeFlag )
					{
						// A forced stop counts as TIMEOUT while the network is reported reachable,
						// and as NOT_REACHABLE otherwise.
						this._result = ( QualaroUnity.netReachable == true ) ? ResultType.TIMEOUT : ResultType.NOT_REACHABLE;
						this.Disconnect();
						this._www = null;
					}
					else if( string.IsNullOrEmpty( this._www.error ) )
					{
						this._result = ResultType.SUCCESS;
					}
					else if( this._www.error.StartsWith("Could not resolve host") && _isLocal == false )
					{
						this._result = ResultType.NOT_REACHABLE;
						this.Disconnect();
						this._www = null;
					}
					else if( (this._www.error.StartsWith("java.net.ConnectException: failed to connect to") ||this._www.error.StartsWith("java.net.UnknownHostException: Unable to resolve host")) && _isLocal == false )
					{
						this._result = ResultType.NOT_REACHABLE;
						this.Disconnect();
						this._www = null;
					}
					else if( (this._www.error.StartsWith( "サーバに接続できませんでした" ) || this._www.error.StartsWith("指定されたホスト名のサーバが見つかりませんでした")) && _isLocal == false )
					{
						this._result = ResultType.NOT_REACHABLE;
						this.Disconnect();
						this._www = null;
					}
					else
					{
						this._result = ResultType.FAILURE;
						this.Disconnect();
						this._www = null;
					}
					// Cleared before dispatch, so the connection is idle when the callback runs.
					_isConnect = false;

					this._DispatchEvent(EventType.FINISHED);
				}
				
				/// <summary>
				/// Polls every 0.1 seconds until the WWW finishes, a flag stops the loop, or a
				/// newer Request changes the count. Example: a timeout of 30 started at Time.time
				/// 10 breaks at 40 or later with _disposeFlag set.
				/// </summary>
				private IEnumerator CheckTimeout(int connectCount)
				{
					float startTime = Time.time;
					
					float stopTime = 0.0f;
					float stopStartTime = Time.time;
					float lastProgress = -1.0f;
					
					this._notConnect = false;
					this._disposeFlag = false;
					
					int loopCnt = 0;
					while( this._disposeFlag == false && this._www.isDone == false && this._isConnect == true && this._connectCount == connectCount )
					{
						// The first five polls always reset the stall timer. After that, five
						// seconds at the same progress value sets both flags; progress that keeps
						// changing never triggers this.
						if( lastProgress != this._www.progress || loopCnt < 5 )
						{
							lastProgress = this._www.progress;
							stopStartTime = Time.time;
							stopTime = 0.0f;
							
							loopCnt++;
						}
						else
						{
							stopTime = Time.time - stopStartTime;
							if( stopTime >= 5.0f )
							{
								this._notConnect = true;
								this._disposeFlag = true;
								break;
							}
						}
						if( this._timeout > 0.0f && Time.time - startTime >= this._timeout )
						{
							this._disposeFlag = true;
							break;
						}
						if( QualaroUnity.netReachable == false )
						{
							this._disposeFlag = true;
							break;
						}
						
						this._DispatchEvent(EventType.PROGRESS);
		
						yield return new WaitForSeconds(0.1f);
					}
					// One more short wait after the loop, before RequestCoroutine reads the flags.
					yield return new WaitForSeconds(0.1f);
				}
				
				/// <summary>
				/// Called on every non-success path. For a queued connection it also aborts the
				/// connect manager.
				/// </summary>
				public void Disconnect()
				{
					Dispose();
					
					if( this._useQueue == true )
					{
						QualaroUnity.connectManager.Abort();
					}
				}
				
				public void Log()
				{
					foreach( KeyValuePair<string, string> kv in this._data )
					{
					}
				}
			}
		}
	}
}
