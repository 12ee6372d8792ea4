/*
 * Loads remote resources by URL through QUALARO_NetConnection and caches the converted result. It
 * runs from a single component that is found in the scene or created on first use and kept across
 * scene loads. Load registers per-URL callbacks for loaded, error and progress events, then
 * replays a cached result, joins a request already in flight for that URL, or starts a new GET
 * request. On success the WWW data is converted by resource type and cached, then the callbacks
 * are notified and dropped. On failure the error callbacks decide whether to retry, and ClearCache
 * and ClearCaches destroy cached Unity objects.
 */
using System.Collections.Generic;
using UnityEngine;

using Qualaro.Unity;
using Qualaro.Unity.Net;
using Qualaro.Unity.Base;
using Qualaro.Unity.Interface;
using Qualaro.Unity.Utils;
using System;
using Qualaro.Unity.Scene.Popup;

namespace Qualaro
{
	namespace Unity
	{
		namespace Net
		{
			public class QUALARO_ResourceLoader : QUALARO_MonoBehaviour, QUALARO_IUpdatable
			{
				public delegate void OnLoaded( string url, object resource );
				public delegate void OnProgress( string url, float progress );
				/// <summary>
				/// Return true to request a retry; one true among all the registered handlers is
				/// enough.
				/// </summary>
				public delegate bool OnError( string url );
				
				protected static QUALARO_ResourceLoader _instance = null;
				
				protected bool _initialized;
				
				/// <summary>
				/// Callback lists are keyed by URL and shared by every caller of that URL, so
				/// several Load calls for one URL all receive the same result.
				/// </summary>
				protected Dictionary<string, System.Collections.Generic.List<OnLoaded>> _onLoadedCallbacks = new Dictionary<string, System.Collections.Generic.List<OnLoaded>>();
				protected Dictionary<string, System.Collections.Generic.List<OnProgress>> _onProgressCallbacks = new Dictionary<string, System.Collections.Generic.List<OnProgress>>();
				protected Dictionary<string, System.Collections.Generic.List<OnError>> _onErrorCallbacks = new Dictionary<string, System.Collections.Generic.List<OnError>>();
				
				/// <summary>
				/// Requests in flight, by URL. An entry here makes later Load calls for the same
				/// URL only add callbacks.
				/// </summary>
				protected Dictionary<string, QUALARO_NetConnection> _connectings = new Dictionary<string, QUALARO_NetConnection>();
				
				/// <summary>
				/// Converted resources by URL. A MOVIE entry holds null but still counts as cached.
				/// </summary>
				protected Dictionary<string, System.Object> _cachedResources = new Dictionary<string, System.Object>();

				public QUALARO_ResourceLoader()
				{
				}
				
				/// <summary>
				/// Prefers a component already in the scene. Otherwise it creates a persistent
				/// GameObject so the loader can host coroutines across scenes.
				/// </summary>
				protected static QUALARO_ResourceLoader instance
				{
					get
					{
						if( _instance == null )
						{
							_instance = QUALARO_ResourceLoader.FindObjectOfType<QUALARO_ResourceLoader>();
							if( _instance == null )
							{
								GameObject go = new GameObject("QUALARO_ResourceLoader");
								_instance = go.AddComponent<QUALARO_ResourceLoader>();
								
								DontDestroyOnLoad(go);
							}
						}
						return _instance;
					}
				}
				
				public static void Load( ResourceType resType, string url, OnLoaded onLoadedCallback=null, OnError onErrorCallback=null, OnProgress onProgress=null )
				{
					instance._Load( resType, url, onLoadedCallback, onErrorCallback, onProgress );
				}
				
				public static void ClearCache( string url )
				{
					instance._ClearCache( url );
				}

				public static void ClearCaches()
				{
					instance._ClearCaches();
				}
				
				/// <summary>
				/// _Init runs only in play mode, and the flag makes repeat calls no-ops.
				/// </summary>
				protected virtual void Start()
				{
					if( Application.isPlaying == true )
					{
						_Init();
					}
				}
				
				protected virtual void _Init()
				{
					if( this._initialized == true ){ return; }
					
					this._initialized = true;
				}
				
				protected virtual void OnDestroy()
				{
				}

				public override void OnUpdate( float delta )
				{
				}

				public override void OnFixedUpdate( float delta )
				{
				}
				
				/// <summary>
				/// A null callback is ignored and returns false. The same callback added twice is
				/// called twice.
				/// </summary>
				protected bool _AddLoadedCallback( string url, OnLoaded callback )
				{
					if( callback == null ){ return false; }
					
					if( this._onLoadedCallbacks.ContainsKey( url ) == false )
					{
						this._onLoadedCallbacks.Add( url, new System.Collections.Generic.List<OnLoaded>() );
					}
					
					this._onLoadedCallbacks[url].Add( callback );
					
					return true;
				}
				
				/// <summary>
				/// Drops every callback for the URL at once; _Finish calls it when a load ends.
				/// </summary>
				protected void _RemoveLoadedCallback( string url )
				{
					if( this._onLoadedCallbacks.ContainsKey( url ) == false ){ return; }
					
					this._onLoadedCallbacks[url].Clear();
					this._onLoadedCallbacks[url].Capacity = 0;
					this._onLoadedCallbacks[url] = null;
					this._onLoadedCallbacks.Remove( url );
				}
				
				protected bool _AddErrorCallback( string url, OnError callback )
				{
					if( callback == null ){ return false; }
					
					if( this._onErrorCallbacks.ContainsKey( url ) == false )
					{
						this._onErrorCallbacks.Add( url, new System.Collections.Generic.List<OnError>() );
					}
					
					this._onErrorCallbacks[url].Add( callback );
					
					return true;
				}
				
				protected void _RemoveErrorCallback( string url )
				{
					if( this._onErrorCallbacks.ContainsKey( url ) == false ){ return; }
					
					this._onErrorCallbacks[url].Clear();
					this._onErrorCallbacks[url].Capacity = 0;
					this._onErrorCallbacks[url] = null;
					this._onErrorCallbacks.Remove( url );
				}
				
				protected bool _AddProgressCallback( string url, OnProgress callback )
				{
					if( callback == null ){ return false; }
					
					if( this._onProgressCallbacks.ContainsKey( url ) == false )
					{
						this._onProgressCallbacks.Add( url, new System.Collections.Generic.List<OnProgress>() );
					}
					
					this._onProgressCallbacks[url].Add( callback );
					
					return true;
				}
				
				protected void _RemoveProgressCallback( string url )
				{
					if( this._onProgressCallbacks.ContainsKey( url ) == false ){ return; }
					
					this._onProgressCallbacks[url].Clear();
					this._onProgressCallbacks[url].Capacity = 0;
					this._onProgressCallbacks[url] = null;
					this._onProgressCallbacks.Remove( url );
				}
				
				/// <summary>
				/// Reads the cached resource, so it must only run after the URL is cached. The
				/// count is taken before the loop, so callbacks added during notification are not
				/// called in this pass.
				/// </summary>
				protected void _NotifyLoaded( string url )
				{
					if( this._onLoadedCallbacks.ContainsKey( url ) == false ){ return; }
					
					System.Object resource = this._cachedResources[url];
					
					System.Collections.Generic.List<OnLoaded> lst = this._onLoadedCallbacks[url];
					int cnt = lst.Count;
					for( int i=0; i<cnt; i++ )
					{
						lst[i].Invoke( url, resource );
					}
				}
				
				protected void _NotifyProgress( string url, float progress )
				{
					if( this._onProgressCallbacks.ContainsKey( url ) == false ){ return; }
					
					System.Collections.Generic.List<OnProgress> lst = this._onProgressCallbacks[url];
					int cnt = lst.Count;
					for( int i=0; i<cnt; i++ )
					{
						lst[i].Invoke( url, progress );
					}
				}
				
				/// <summary>
				/// Every handler runs even after one returns true, because |= does not
				/// short-circuit. For example, handlers returning false and then true give true,
				/// and no handlers gives false.
				/// </summary>
				protected bool _NotifyError( string url )
				{
					if( this._onErrorCallbacks.ContainsKey( url ) == false ){ return false; }
					
					bool ret = false;
					
					System.Collections.Generic.List<OnError> lst = this._onErrorCallbacks[url];
					int cnt = lst.Count;
					for( int i=0; i<cnt; i++ )
					{
						ret |= lst[i].Invoke( url );
					}
					
					return ret ;
				}

				/// <summary>
				/// Callbacks are stored before the checks, so a caller joining a running request
				/// still hears its outcome.
				/// </summary>
				protected void _Load( ResourceType resType, string url, OnLoaded onLoadedCallback, OnError onErrorCallback, OnProgress onProgress )
				{
					this._AddLoadedCallback( url, onLoadedCallback );
					this._AddErrorCallback( url, onErrorCallback );
					this._AddProgressCallback( url, onProgress );
					
					if( this._cachedResources.ContainsKey( url ) == true )
					{
						// Cached results are delivered later through
						// QUALARO_Action.CallWaitForOneFrame instead of inside this call, matching
						// the asynchronous path.
						QUALARO_Action.CallWaitForOneFrame( () =>
						{
							this._NotifyLoaded( url );
							this._Finish( url );
						} );;
						return;
					}
					
					if( this._connectings.ContainsKey( url ) == true )
					{
						return;
					}
					
					// No parameters are passed, so the connection adds no query string and
					// target.url stays equal to this dictionary key.
					QUALARO_NetConnection nc = QUALARO_NetConnection.Create( QUALARO_NetConnection.RequestType.GET, url, null, _OnNetConnectionEvent );
					nc.resourceType = resType;
					this._connectings.Add( url, nc );

					nc.Request( this );
				}
				
				protected virtual void _OnNetConnectionEvent( QUALARO_NetConnection.EventType type, QUALARO_NetConnection target )
				{
					string url = target.url;
					
					if( type.Equals( QUALARO_NetConnection.EventType.FINISHED ) == true )
					{
						this._connectings.Remove( url );
						
						if( target.isSuccess )
						{
							this._AddCacheResource( target );
							this._NotifyLoaded( url );
							this._Finish( url );
						}
						else
						{
							// On retry the callbacks are kept, because _Finish is not called, and
							// Load is called without new ones, so the original callers receive the
							// retried result. The URL has already left _connectings, so a fresh
							// request starts.
							bool isRetry = this._NotifyError( url );
							if( isRetry )
							{
								Load( target.resourceType, url );
							}
							else
							{
								this._Finish( url );

								this._ClearCache( url );
							}
						}
						// Already out of _connectings, so _Finish could not dispose it.
						target.Dispose();
					}
					else if( type.Equals( QUALARO_NetConnection.EventType.PROGRESS ) == true )
					{
						// Sends the WWW's current progress on each poll of the connection.
						this._NotifyProgress( url, target.www.progress );
					}
				}
				
				protected virtual void _AddCacheResource( QUALARO_NetConnection nc )
				{
					System.Object resObj = null;
					
					ResourceType resType = nc.resourceType;
					if( resType.Equals( ResourceType.TEXTURE ) == true )
					{
						resObj = nc.www.texture;
					}
					else if( resType.Equals( ResourceType.MP3 ) == true )
					{
						resObj = nc.www.GetAudioClip( false, false, AudioType.MPEG );
					}
					else if( resType.Equals( ResourceType.WAV ) == true )
					{
						resObj = nc.www.GetAudioClip( false, false, AudioType.WAV );
					}
					else if( resType.Equals( ResourceType.ASSET_BUNDLE ) == true )
					{
						resObj = nc.www.assetBundle;
					}
					else if( resType.Equals( ResourceType.MOVIE ) == true )
					{
					}
					else if( resType.Equals( ResourceType.TEXT ) == true )
					{
						resObj = nc.www.text;
					}
					
					this._cachedResources.Add( nc.url, resObj );
				}
				
				/// <summary>
				/// Clears all three callback lists and any connection entry. On the finish path the
				/// connection has already been removed, so only the callbacks are affected.
				/// </summary>
				protected virtual void _Finish( string url )
				{
					this._RemoveLoadedCallback( url );
					this._RemoveProgressCallback( url );
					this._RemoveErrorCallback( url );
					
					if( this._connectings.ContainsKey( url ) == true )
					{
						if( this._connectings[url] != null )
						{
							this._connectings[url].Dispose();
							this._connectings[url] = null;
						}
					}
					this._connectings.Remove( url );
				}
				
				/// <summary>
				/// Destroys the Unity object before dropping the entry; plain values such as text
				/// are just removed.
				/// </summary>
				protected virtual void _ClearCache( string url )
				{
					if( this._cachedResources.ContainsKey( url ) == false )
					{
						return;
					}
					
					this._DestroyResource( this._cachedResources[url] );
					this._cachedResources[url] = null;
					this._cachedResources.Remove( url );
				}

				/// <summary>
				/// Destroys all values first and clears afterwards, since removing entries during
				/// the foreach would invalidate the enumerator.
				/// </summary>
				protected virtual void _ClearCaches()
				{
					foreach( KeyValuePair<string, System.Object> kv in this._cachedResources )
					{
						this._DestroyResource( kv.Value );
					}
					this._cachedResources.Clear();
				}
				
				protected virtual void _DestroyResource( System.Object resource )
				{
					// Unity's overloaded equality treats destroyed objects as null, so only live
					// Unity objects are destroyed; strings and nulls are skipped.
					if( (resource as UnityEngine.Object) != null )
					{
						GameObject.Destroy( (resource as UnityEngine.Object) );
					}
				}
			}
		}
	}
}
