/*
 * Runs an API request on a thread-pool thread and routes its outcome. Success callbacks and error
 * UI go to the main thread through MainThread.Call. ApiError sorts failures into bad-version,
 * timeout, authorization, HTTP or API handling. Subclasses supply the request through CallApi,
 * which sets Connected true before each attempt, while OnTimeout sets it false. Callers chain
 * OnError and OnSuccess before Call.
 */
using System;
using System.Threading;
using UnityEngine.Events;
using IO.Swagger.Client;
using UnityEngine;

public abstract class ApiBuilder {

	public delegate void ErrorAction(ApiException e);
	private ErrorAction _error;

	private int _retries;
	private bool _sessionExpired;

	protected abstract void CallApi(object state);

	public ApiBuilder OnError(ErrorAction action) {
		_error = action;
		return this;
	}

	/// <summary>
	/// When offline, error code 0 goes straight to OnHttpError, so it reaches the error callback
	/// without the timeout retries that code 0 gets through ApiError.
	/// </summary>
	public void Call() {
		ThreadPool.QueueUserWorkItem(
			o => {
				if(ConnectionType.Instance.Type == ConnectionType.CType.Offline) {
					this.OnHttpError(new ApiException(0, "Offline"));
					return;
				}
				this.CallApi(o);
			}
		);
	}

	/// <summary>
	/// The version flag is checked first, so a bad version always shows the quit box whatever the
	/// code. Negative codes and codes below 600 other than 0 and 401 count as HTTP errors. Code
	/// 700, from a failing success callback, reaches OnApiError.
	/// </summary>
	protected void ApiError(ApiException e) {
		int ec = e.ErrorCode;
		if (DofusPetsApi.Instance.BadVersion) {
			this.OnBadVersion();
		} else if(ec == 0) {
			this.OnTimeout(e);
		} else if(ec == 401) {
			this.OnAuthorizationError(e);
		} else if(ec < 600) {
			this.OnHttpError(e);
		} else {
			this.OnApiError(e);
		}
	}

	private void OnBadVersion() {
		MainThread.Call(() => {
			var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			box.Message.text = TranslationBase.Instance.GetTranslationFor("BadClientVersion");
			box.SetDefaultButton(UiMessageBoxController.Color.Red,
				TranslationBase.Instance.GetTranslationFor("OK"),
				Application.Quit
			);
			box.ScrollIn();
		});
	}

	private void OnTimeout(ApiException e) {
		MainThread.Call(() => {
			Debug.LogWarning("Api Timeout");
		});

		DofusPetsApi.Instance.Connected = false;

		// _retries is only ever incremented, so it counts across the builder's lifetime. The first
		// three timeouts (1, 2, 3) re-run CallApi synchronously on this worker thread, and the
		// fourth is reported as an HTTP error.
		if(++_retries <= 3) {
			this.CallApi(null);
		} else {
			this.OnHttpError(e);
		}
	}
	private void OnAuthorizationError(ApiException e) {
		MainThread.Call(() => {
			Debug.LogWarning("Auth error :" + e);
		});

		// The box appears only when an error callback is registered, and _error itself is not
		// called. _sessionExpired stays set until OK is pressed, so repeated 401s before then show
		// no second box.
		if(_error != null && !_sessionExpired) {
			MainThread.Call(() => {
				SaveManager.Instance.SaveEnabled = false;
				_sessionExpired = true;
				var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
				box.Message.text = TranslationBase.Instance.GetTranslationFor("SessionExpired");
				box.SetDefaultButton(UiMessageBoxController.Color.Orange,
					TranslationBase.Instance.GetTranslationFor("OK"), delegate {
					_sessionExpired = false;
					SceneHandler.Reconnect();
				});
				box.ScrollIn();
			});
		}
	}
	private void OnHttpError(ApiException e) {
		MainThread.Call(() => {
			Debug.LogWarning("Http error :" + e);
		});

		if(_error != null) {
			MainThread.Call(delegate { _error(e); });
		}
	}
	private void OnApiError(ApiException e) {
		MainThread.Call(() => {
			Debug.LogWarning("Api error :" + e);
		});

		if(_error != null) {
			MainThread.Call(delegate { _error(e); });
		}
	}
}

public class ApiResultBuilder<T> : ApiBuilder {
	public delegate T RequestAction();
	public delegate void SuccessAction(T result);

	private readonly RequestAction _request;
	private SuccessAction _success;

	public ApiResultBuilder(RequestAction request) {
		_request = request;
	}

	public ApiResultBuilder<T> OnSuccess(SuccessAction action) {
		_success = action;
		return this;
	}

	protected override void CallApi(object state) {
		try {
			DofusPetsApi.Instance.Connected = true;
			var result = _request();
			if(_success != null) {
				MainThread.Call(() => {
					this.OnSuccess(result);
				});
			}
		} catch (ApiException e) {
			ApiError(e);
		}
	}

	/// <summary>
	/// Runs on the main thread. An exception from the callback is wrapped as code 700 and sent back
	/// through ApiError.
	/// </summary>
	private void OnSuccess(T result) {
		try {
			_success(result);
		} catch(Exception e) {
			ApiError(new ApiException(700, "Exception thown on success call", e));
		}
	}
}

public class ApiVoidBuilder : ApiBuilder {
    public delegate void RequestAction();
    public delegate void SuccessAction();

	private readonly RequestAction _request;
	private SuccessAction _success;

	public ApiVoidBuilder(RequestAction request) {
		_request = request;
	}

	public ApiVoidBuilder OnSuccess(SuccessAction action) {
		_success = action;
		return this;
	}

	protected override void CallApi(object state) {
		try {
			DofusPetsApi.Instance.Connected = true;
			_request();
			if(_success != null) {
				MainThread.Call(OnSucces);
			}
		} catch (ApiException e) {
			ApiError(e);
		}
	}

	private void OnSucces() {
		try {
			_success();
		} catch(Exception e) {
			ApiError(new ApiException(700, "Exception thown on success call", e));
		}
	}
}
