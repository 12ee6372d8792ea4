/*
 * Wraps a LitJson object as the message format passed between the modules and native code. A
 * message is built from a module id and command, from a JSON string, or from a value. Its common
 * fields are read through properties that return an empty string or false when the key is absent,
 * and AddData fills in request parameters.
 */
using LitJson;

namespace Qualaro.Unity.Native.Object
{
	public class QUALARO_LinkObject : JsonData
	{
		public const string SUCCESS = "SUCCESS";
		public const string ERROR = "ERROR";

		public QUALARO_LinkObject()
		{
			SetJsonType(JsonType.Object);
		}

		public QUALARO_LinkObject(object param) : base(param)
		{
		}

		public static QUALARO_LinkObject Create(string moduleId, string command)
		{
			var obj = new QUALARO_LinkObject();
			obj.AddData("module", moduleId);
			obj.AddData("command", command);
			obj._Init();
			return obj;
		}

		public static QUALARO_LinkObject Create(string json)
		{
			var obj = JsonMapper.ToObject<QUALARO_LinkObject>(json);
			obj._Init();
			return obj;
		}

		public static QUALARO_LinkObject Create(object param)
		{
			var obj = new QUALARO_LinkObject(param);
			obj._Init();
			return obj;
		}

		/// <summary>
		/// Builds a reply as text, and its result is always SUCCESS. For example, ("STORE",
		/// "RESTORE", true) gives {"result":"SUCCESS", "module":"STORE", "command":"RESTORE",
		/// "is_editor":"YES"}.
		/// </summary>
		public static string CreateNoneResultJson(string moduleId, string command, bool isEditor = false)
		{
			string _editor = isEditor ? "YES" : "NO";
			return "{\"result\":\"SUCCESS\", \"module\":\"" + moduleId + "\", \"command\":\"" + command + "\", \"is_editor\":\""+_editor+"\"}";
		}

		#region PROPARTIES

		/// <summary>
		/// モジュールID
		/// </summary>
		public string moduleId {
			get {
				return Keys.Contains("module") ? (string)this["module"] : string.Empty;
			}
			set { this["module"] = value; }
		}

		/// <summary>
		/// コマンド名
		/// </summary>
		public string commandName {
			get {
				return Keys.Contains("command") ? (string)this["command"] : string.Empty;
			}
			set { this["command"] = value; }
		}

		/// <summary>
		/// 命令結果
		/// </summary>
		public string result {
			get {
				return Keys.Contains("result") ? (string)this["result"] : string.Empty;
			}
			set { this["result"] = value; }
		}

		/// <summary>
		/// エラー時理由
		/// </summary>
		public string reason {
			get {
				return Keys.Contains("reason") ? (string)this["reason"] : string.Empty;
			}
			set { this["reason"] = value; }
		}

		/// <summary>
		/// コマンドに寄るメッセージ
		/// </summary>
		public string message {
			get {
				return Keys.Contains("message") ? (string)this["message"] : string.Empty;
			}
			set { this["message"] = value; }
		}

		/// <summary>
		/// エディタかどうか
		/// </summary>
		public bool isEditor {
			get {
				// Only the exact string YES counts as true; NO, any other text or a missing key
				// give false.
				return Keys.Contains("is_editor") ? ((string)this["is_editor"]).Equals("YES") : false;
			}
			set { 
				if (value) {
					this["is_editor"] = "YES";
				} else {
					this["is_editor"] = "NO";
				}
			}
		}

		/// <summary>
		/// 成功したかどうか
		/// </summary>
		public bool isSuccess {
			get {
				// A missing result reads as an empty string, so such a reply is neither a success
				// nor an error.
				return result.Equals(SUCCESS);
			}
		}

		/// <summary>
		/// 失敗したかどうか
		/// </summary>
		public bool isError {
			get {
				return result.Equals(ERROR);
			}
		}

		#endregion

		protected void _Init()
		{
		}

		public void AddData(string key, object value)
		{
			// A null value is stored as the string "null" rather than as JSON null, and an
			// existing key is overwritten.
			this[key] = new JsonData(value == null ? "null" : value);
		}
	}
}
