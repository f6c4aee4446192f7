/*
 * Routes string commands from a host app (Android calls go through ExternalCall and androidfun) to
 * the avatar, camera, animation, scene and screenshot systems, held in one instance set in Awake.
 * Model and texture loads are not run at once: the entry points parse and normalize names into
 * AllNeedLoadModelQueue and AllNeedLoadTexQueue. Update then starts one queued command per frame,
 * taking models before textures. LoadNextFormModelList is a second drain path, guarded by the
 * loading flag. Failed loads call it with true so the chain keeps moving. Most actual work is
 * delegated to the AssetBundleController, AvatarSys, ScalingOfModel, AnimationController and Move5
 * singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ExternalFunction : MonoBehaviour
{
	/// <summary>
	/// Static access point; it stays null until Awake runs, so callers must not use it earlier.
	/// </summary>
	public static ExternalFunction instance = null;
	/// <summary>
	/// Overwritten with the latest string passed to F_Scale, F_Roation(string,int) or M_Color.
	/// </summary>
	private string str = "False";
	private string rgba = "H,0,169,225,1";
	/// <summary>
	/// Set true when a texture name or JSON contains "body1" and false for "body2"; any other input
	/// leaves it as it was.
	/// </summary>
	public static bool isMan;
	public Material skyMat;
	public Material snowMat;
	/// <summary>
	/// Pending model commands; Update fully drains this queue before it touches
	/// AllNeedLoadTexQueue, so models enqueued together with textures load first.
	/// </summary>
	public Queue<CommandModel> AllNeedLoadModelQueue = new Queue<CommandModel>();
	public Queue<CommandTex> AllNeedLoadTexQueue = new Queue<CommandTex>();
	private Vector2 scrollPosition1 = new Vector2 (0.0f,0.0f);  
	private string textField = string.Empty;
	/// <summary>
	/// While true, LoadNextFormModelList(false) returns without dequeuing; it is set on each
	/// dequeue there and cleared only when both queues are empty.
	/// </summary>
	public bool loading = false;
	private bool isEnter = false;
	/// <summary>
	/// Update starts queued commands only while this is true.
	/// </summary>
	bool canLoadNext = true;
	public bool onGui = false;//是否开启试衣测试窗口;
	private BinaryWriter bw;
	public Font font;
	int cameraIndex =0;
	private void Awake ()
	{
		instance = this;
	}

	// Update is called once per frame
	void Update ()
	{
		// Each branch starts at most one command per frame. The async loaders are not awaited, so
		// the next frame may start another command while the previous one is still loading.
		if (canLoadNext) {
			if (AllNeedLoadModelQueue.Count > 0) {
				CommandModel model = AllNeedLoadModelQueue.Dequeue ();
				// "ShowDouble" commands go to ShowDouble1, and every other method goes to
				// ProcessModelCommand. Unlike S_Model1, ProcessModelCommand does not move the
				// camera and has no catch.
				if (model.method == "ShowDouble") {
					ShowDouble1 (model.command);
				} else {
					ProcessModelCommand (model); 
				}
			} else if (AllNeedLoadTexQueue.Count > 0) {
				CommandTex texModel = AllNeedLoadTexQueue.Dequeue ();
				ProcessTexCommand (texModel); 
			}
			
		}
		
	}
	
	/// <summary>
	/// Contains no await, so it runs synchronously inside Update.
	/// </summary>
	async void ProcessTexCommand (CommandTex command)
	{
		SetText1 (command.command, command.path);

	}
	async void ProcessModelCommand (CommandModel command)
	{
		string modelName = command.command;
		// Split on '_' gives, for "x_y_z", name[0]="x" and name[1]="y". Special-cloth prefixes win
		// over the "e" decoration check, and either one returns before the generic asset load.
		if (!string.IsNullOrEmpty (modelName) && !modelName.Contains(",") ) {
			string[] name=modelName.Split('_');
			if(AvatarSys.instance.specialModel.SpecialCloth.Contains(name[0])){
				await SpecialClothManager.instance.LoadSingle(modelName,name[0]);
				return; 
			}
			if( modelName.StartsWith("e") && AvatarSys.instance.specialModel.specialType.Contains(name[1]) ){
				await DecorationsManager.instance.LoadSingle(modelName,DecorationType.Single);
				return; 
			}
		 } 

		// Marks the controller state as a model load; LoadTexture sets this back to true for
		// textures.
		AssetBundleController.assetController.isLoadTex = false;
		if (modelName != null) {
			if (modelName.Contains (",")) {
				AssetBundleController.assetController.isLoadModelArray = true;
				S_ModelArray (modelName);
			} else {
				AssetBundleController.assetController.isLoadModelArray = false;
				// TexFlage 0 here, whereas AddMaterial sets 1.
				AssetBundleController.assetController.TexFlage = 0;
				AssetBundleController.assetController.LoadCategory (modelName);
			}
		}

	}

	public string InputString() {
		return Input.inputString;
	}

	public static void ExternalCall(string funName, params object[] param)
	{
		// The using blocks release the Java references after each call.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				StringBuilder stringBuilder = new StringBuilder(funName);
				// Builds "funName,p1,p2,..."; for example ExternalCall("f", 1, "a") sends "f,1,a".
				// With null or no params, only funName is sent.
				if (param != null && param.Length > 0)
				{
					stringBuilder.Append(",");
					for (int i = 0; i < param.Length; i++)
					{
						stringBuilder.Append(param[i]);
						if (i < param.Length - 1)
						{
							stringBuilder.Append(",");
						}
					}
				}
				jo.Call("androidfun", stringBuilder.ToString());
			}
		}
	}
	public void SetCollar(bool isDown=true)
	{
		AnimationController.ac.SetCollar(isDown);
	}

	//获取当前缩,坐标，角度数据
	public string GetPos()
	{
		// Returns the current scale, position and angle data as a string from ScalingOfModel.
		return ScalingOfModel.SM.GetPosData();
	}

	//设置当前缩放,坐标，角度数据
	public void SetPos(string json)
	{
		ScalingOfModel.SM.SetPosData(json);
	}


	public void posWindow(string size)
	{
		// Expects "width,height,touchScope", e.g. "800,600,40" gives windowSize (800,600) and
		// touchScope 40. Input without a comma is ignored. A parse failure or missing third part
		// is logged and nothing after the failing step is assigned.
		if(size.Contains(","))
		{
			try 
			{
				string[] split = size.Split(new char[] { ',' });
				Move5.Instance.windowSize = new Vector2(float.Parse(split[0]), float.Parse(split[1]));
				Move5.Instance.touchScope = int.Parse(split[2]);
				
				Debug.LogError("SetWindow=[" + size + "] Screen=[" + Screen.width + "," + Screen.height + "] touchScope=" + Move5.Instance.touchScope);
			}
			catch (Exception ex) 
			{
				Debug.LogError(ex.Message);
			}
		}
		
	}
	public byte[] Screenshot(int startX,int startY,int width,int height)
	{
		// Reads pixels at call time, whereas StartScreenshot waits for the end of the frame first;
		// returns null if anything throws.
		return Screenshot(new Rect (startX, startY, width, height));
	}
	private byte[] Screenshot(Rect rect)
	{
		byte[] bytes=null;
		try {
			// A new Texture2D is created on each call and destroyed once encoded.
			var texture = new Texture2D((int)rect.width,(int)rect.height,TextureFormat.RGB24,false);
			// Copies the screen rect into the texture at (0,0) before PNG encoding.
			texture.ReadPixels (rect, 0, 0);
			texture.Apply ();
		    bytes = texture.EncodeToPNG ();
			Destroy (texture);
		} catch (Exception e )
		{
		  Debug.Log(e.Message);
		}
		return bytes;
	}
	private void TestScreenshot(int startX,int startY,int width,int height)
	{
		StartScreenshot(startX,startY,width,height);
	}
	private byte[] screenshotBuff =null;
	/// <summary>
	/// Clears the buffer so GetScreenshot returns null until the coroutine has finished; callers
	/// must poll GetScreenshot after calling this.
	/// </summary>
	public void StartScreenshot(int startX,int startY,int width,int height)
	{
		screenshotBuff =null;
		StartCoroutine (WaitScreenshot(new Rect (startX, startY, width, height)));
	}
	public byte[] GetScreenshot()
	{
		return screenshotBuff;
	}

	IEnumerator WaitScreenshot(Rect rect)
	{
		// Waiting for the end of the frame lets rendering finish before ReadPixels captures it.
		yield return new WaitForEndOfFrame ();
		var texture = new Texture2D((int)rect.width,(int)rect.height,TextureFormat.RGB24,false);
		texture.ReadPixels (rect, 0, 0);
		texture.Apply ();
		screenshotBuff = texture.EncodeToPNG ();
		Destroy (texture);

	}

    //处理消息
    private void ProcessMessage(object data)
	{
		
	}


	/// <summary>
	/// The second ChangeSH argument selects the operation: F_Position passes 0, F_Roation 1 and
	/// F_Scale 2.
	/// </summary>
	public void F_Scale(string jsonArray) {
		isEnter = true;
		str = jsonArray;
		ScalingOfModel.SM.ChangeSH (jsonArray, 2,1);
	}

		public void F_Roation(string jsonArray)
		{
			// The one-argument form passes 1 as the third ChangeSH argument.
			F_Roation(jsonArray,1);
		}

		public void F_Position(string jsonArray)
		{
			ScalingOfModel.SM.ChangeSH(jsonArray, 0,1);
		}

		/// <summary>
		/// 计算人体旋转用这个
		/// </summary>
	    /// <param name="jsonArray"></param>
	    /// <param name="type">0是平移，1是旋转,2是缩放</param>
		public void F_Roation(string jsonArray,int type) {
			isEnter = true;
			str = jsonArray;
			ScalingOfModel.SM.ChangeSH(jsonArray, 1, type);
		}

		/// <summary>
		/// 改变模型颜色
		/// </summary>
		/// <param name="rgba"></param>
		public void M_Color(string rgba)
		{
			isEnter = true;
			this.str = rgba;
			ScalingOfModel.SM.SetMaterialColorByName(rgba);
		}

		//安卓需要设置网址
		public void SetAndroidURL(string url)
		{
			// Static, so it changes the server path for every later Android load.
			AssetBundleController.SERVER_PATH_ANDROID = url;
		}

		public void SetURL(string url)
		{
			AssetBundleController.SERVER_PATH_WEBGL = url;
		}
		public void LoadNextFormModelList(bool load = false)
		{
			// Passing true skips the busy check; failure handlers and SetText_back use it to force
			// the next dequeue.
			if(!load&&loading)
			{
				return;
			}
			if (AllNeedLoadModelQueue.Count > 0) {
	            loading=true;
				CommandModel model = AllNeedLoadModelQueue.Dequeue();
				// Only "ShowDouble" and "S_Model" are dispatched; a command with any other method
				// is dequeued without action and loading stays true.
				if(model.method=="ShowDouble")
				{
					ShowDouble1(model.command);
				}else if(model.method=="S_Model")
				{
					S_Model1(model.command);
				}
			} else if (AllNeedLoadTexQueue.Count > 0) {
	            loading=true;
				CommandTex texModel = AllNeedLoadTexQueue.Dequeue();
				SetText1(texModel.command, texModel.path);
			}else{
				loading=false;
			}
		}
		/// <summary>
		/// 加载单品 
		/// </summary>
		/// <param name="modelName"></param>
		public void S_Model(string modelName)
		{	
			// Splits, trims and lowercases the names, then enqueues them with isOut true.
			S_Model2Param(modelName);
		}
		public void S_Model2Param(string modelName,bool isOut=true)
		{
            if(modelName.Contains(","))
			{
				// Example: " A_1, ,b_2" enqueues "a_1" and "b_2"; blank pieces are dropped and
				// sourceName keeps the untrimmed piece. A null modelName throws.
				string[] modelarray=modelName.Split(',');
				foreach(var modeltmp in modelarray)
				{
					if (!string.IsNullOrEmpty (modeltmp.Trim())) {
						AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = modeltmp.Trim().ToLower(), method = "S_Model",isOut=isOut,sourceName=modeltmp});
					}
				}
			}else
			{
				if (!string.IsNullOrEmpty (modelName.Trim())) {
					AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = modelName.Trim().ToLower(), method = "S_Model",isOut=isOut,sourceName=modelName });
				}
			}
		}
		public void AddCommad(string modelName)
		{
			// Enqueues one command without splitting on commas, with isOut false and no
			// sourceName.
			AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = modelName.Trim().ToLower(), method = "S_Model",isOut=false });
		}

		/// <summary>
		/// 加载单品 
		/// </summary>
		/// <param name="modelName"></param>
		public async void S_Model1(string modelName)
		{

			// Same routing as ProcessModelCommand, plus a camera move for single models. Any
			// exception, including one from ChangeCameraParam or A_Camera, is logged and the queue
			// is advanced.
			try {
				if (!string.IsNullOrEmpty (modelName) && !modelName.Contains(",")) {
					string[] name=modelName.Split('_');
					if(AvatarSys.instance.specialModel.SpecialCloth.Contains(name[0])){
						await SpecialClothManager.instance.LoadSingle(modelName,name[0]);
						return; 
					}else if( modelName.StartsWith("e") && AvatarSys.instance.specialModel.specialType.Contains(name[1]) ){
						await DecorationsManager.instance.LoadSingle(modelName,DecorationType.Single);
						return; 
					}
				}
				AssetBundleController.assetController.isLoadTex = false;
				if (modelName != null) {
					if (modelName.Contains (",")) {
						AssetBundleController.assetController.isLoadModelArray = true;
						S_ModelArray (modelName);
					} else {
						AssetBundleController.assetController.isLoadModelArray = false;
						AssetBundleController.assetController.TexFlage = 0;
						AssetBundleController.assetController.LoadCategory (modelName);
						ChangeCameraParam(modelName);
						
						
					}
				}
			} catch (Exception ex) {
				Debug.LogError("ex==="+ex.Message+ex.StackTrace);
				LoadNextFormModelList (true);
			}

		}
		private void ChangeCameraParam(string modelName){
			// Index 0 is used unchanged when a model array is loading.
			int index = 0;
			if (!AssetBundleController.assetController.isLoadModelArray) {
				if(AvatarSys.instance.specialModel.cameraDontMoveList.Contains(modelName)){
					return;
				}
				// First letter picks the default camera preset: "a"=1, "b"=2, "c"=3, "d"=4,
				// anything else 5.
				if (modelName.StartsWith("a")) {
						index = 1;
					} else if (modelName.StartsWith("b")) {
						index = 2;
					} else if (modelName.StartsWith("c")) {
						index = 3;
					} else if (modelName.StartsWith("d")) {
						index = 4;
					} else {
						index = 5;
					}
					// The category is the text before the first '_'. For "b2_x_1" the default
					// index is 2, replaced by cameraParamDic["b2"] if present. A name without '_'
					// makes Substring throw.
					string category=modelName.Substring(0,modelName.IndexOf("_"));
					if(AvatarSys.instance.specialModel.cameraParamDic.dic.ContainsKey(category))
					{
						index=AvatarSys.instance.specialModel.cameraParamDic.dic[category];
					}
			}
			string param=AvatarSys.instance.specialModel.cameraParams[index];
			A_Camera(param);

		}
		private void ChangeCameraPos(int index)
		{
			// Keeps the index inside cameraParams; with 6 entries, 9 becomes 5 and -2 becomes 0.
			index=Mathf.Clamp(index,0,AvatarSys.instance.specialModel.cameraParams.Count-1);
			string param=AvatarSys.instance.specialModel.cameraParams[index];
			A_Camera(param);
		}

		public void S_ModelArray(string modelName)
		{
			// Pieces are passed as split, with no trimming, lowercasing or removal of empty
			// entries.
			string[] names = modelName.Split (',');
			AssetBundleController.assetController.LoadCategoryArray (names);
		}

	public void A_CameraAdd(int type, float moveX, float moveY, float fieldView, float rotationAngle,
		float time = 0.5f, int mode = 1)
	{
		Move5.Instance.TransformFunc( type, moveX, moveY, fieldView, rotationAngle
			, time ,  mode );
	}
	/// <summary>
	/// 设置摄像头
	/// </summary>
	/// <returns>The camera.</returns>
	/// <param name="param">Parameter.</param>
	public void A_Camera(string param)
	{
		// Needs at least eight comma-separated fields: type, moveX, moveY, fieldView, three
		// rotation angles and cameraMoveZ. An optional ninth is the move time, default 0.5. For
		// example "1,0,0,30,0,0,0,-2" moves with time 0.5.
		string[] parts = param.Split (',');
		try 
		{
			int type = int.Parse(parts[0].Trim());
			float moveX = float.Parse(parts[1].Trim());
			float moveY = float.Parse(parts[2].Trim());
			float fieldView = float.Parse(parts[3].Trim());
			float rotationAngle = float.Parse(parts[4].Trim());
			float rotationAngle2 = float.Parse(parts[5].Trim());
			float rotationAngle3 = float.Parse(parts[6].Trim());
			float cameraMoveZ = float.Parse(parts[7].Trim());

			float time = 0.5f;
			if (parts.Length > 8) {
				time = float.Parse (parts [8].Trim ());
			}
			Move5.Instance.TransformFunc( type, moveX, moveY, fieldView, rotationAngle, rotationAngle2
				, rotationAngle3, cameraMoveZ,time );
			

		} catch (Exception ex)
		 {
		   Debug.Log("param error:"+ex.Message+" param:"+param);
		   // Rethrown after logging so the caller (S_Model1) reaches its own catch and advances
		   // the queue.
		   throw ex;
		 }
	}
		public void SetTshit(bool flag)
		{
			AnimationController.ac.SetTshit(flag);
		}

		public void RollSleeves(int state)
		{
			//state == 1时为局长袖,2是短袖,3是长袖,0是原状态
			QuDong(state);
		}
		public void RollSleeves1(int state)
		{
			//state == 1时为局长袖,2是短袖,3是长袖,0是原状态
			QuDong1(state);
		}

		/// <summary>
		/// Any int is cast to JuanXiuType without a range check.
		/// </summary>
		public void QuDong(int state)
		{
			// JuanXiuType.Default == 状态0, 
			// JuanXiuType.Type1 == 状态1,
			// JuanXiuType.Type2 == 状态2,
			// JuanXiuType.Type3 == 状态3,
			AnimationController.ac.QuDong((JuanXiuType)state);
		}
		//一键开衫和一键卷袖函数
		public void QuDong1(int state)
		{
			// Same cast as QuDong, but sent to the one-key cardigan and sleeve-roll routine.
			AnimationController.ac.QuDong1((JuanXiuType)state);
		}

		/// <summary>
		/// 贴图(单品，和特价单品)
		/// </summary>
		/// <param name="texName"></param>
		public void AddMaterial(string texName)
		{
			// Loads immediately, bypassing the texture queue; TexFlage 1 distinguishes this path
			// from the queued loads that set 0.
			AssetBundleController.assetController.TexFlage = 1;
			AssetBundleController.assetController.LoadTexture (texName, string.Empty);
		}
		
		/// <summary>
		///  两套贴图用
		/// </summary>
		/// <param name="textureName"></param> 
		public void SetText_Model(string textureName) {
			//zky_chuan c1_a@HA,b2_us@HAA@HB,exd_shalaguan_e exd_shalaguan@HC
			//zky_chuan@HA@HC,c1_a@HA,b2_us@HAA@HB
			int index = textureName.IndexOf('@');
			// The model name is the text before the first '@'; "m_x@A@B" gives "m_x", and the
			// whole string still goes on as the texture name.
			if (index == -1) {
				Debug.LogError("Texture Name dont contains @, textureName:" + textureName);
				return;
			}
			string modelName = textureName.Substring(0, index);
			Debug.Log("modelName:" + modelName);
			AssetBundleController.assetController.LoadOtherTextureForModel(modelName, textureName);
		}

		/// <summary>
		/// 调用模型贴图
		/// </summary> 
		public void SetText(string texName)
		{
            SetText2Param(texName);
		}
		public void SetText2Param(string texName,bool isOut=true)
		{
			// For "body1" and "body2" the same two base models are enqueued and only isMan
			// differs. Because models drain first, they load before any of these textures.
			if(texName.Contains("body1"))
			{
				isMan=true;
				AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "c1_a_3-0", method = "S_Model" ,isOut=false});				
				AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "b1_aa_1-1", method = "S_Model",isOut=false });
			}else if(texName.Contains("body2"))
			{
				isMan=false;
				AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "c1_a_3-0", method = "S_Model" ,isOut=false});				
				AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "b1_aa_1-1", method = "S_Model",isOut=false });
				
			}
			if(texName.Contains(","))
			{
				string[] textmpArray=texName.Split(',');
				foreach(var texTmp in textmpArray)
				{
					// The check runs on the untrimmed piece, so a whitespace-only piece passes and
					// is enqueued as an empty command.
					if(!string.IsNullOrEmpty(texTmp))
					{

						// Names containing "UserFiles" keep their case and spacing; all others are
						// trimmed and lowercased.
						if (texTmp.Contains ("UserFiles")) {
							AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texTmp, path = string.Empty,isOut=isOut,sourceName=texTmp});
						} else {

							AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texTmp.Trim().ToLower(), path = string.Empty,isOut=isOut,sourceName=texTmp});
						}

					}
				}
			}else{
				
				if (texName.Contains ("UserFiles")) {
					AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texName, path = string.Empty,isOut=isOut,sourceName=texName});
				} else {
					AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texName.Trim().ToLower(), path = string.Empty,isOut=isOut,sourceName=texName});
				}
			}
		}
		public void SetText_back(string texName) {
			if(texName.Contains("body1"))
			{
				// Unlike SetText2Param, a base model is added only when AvatarSys has nothing in
				// that layer, and a third model is included.
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("c1_a")))
				{
					AddCommad("c1_a_3-0");
				}
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("b1_aa")))
				{
					AddCommad("b1_aa_1-1");
				}
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("a2_bw")))
				{
					AddCommad("a2_bw_1-1");
				}
				isMan=true;
			}else if(texName.Contains("body2"))
			{
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("c1_a")))
				{
					AddCommad("c1_a_3-0");
				}
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("b1_aa")))
				{
					AddCommad("b1_aa_1-1");
				}
				if(string.IsNullOrEmpty(AvatarSys.instance.GetSameLayerModelName ("a2_bv")))
				{
					AddCommad("a2_bv_1-1");
				}
				isMan=false;
			}

			if(texName.Contains(","))
			{
				string[] textmpArray=texName.Split(',');
				foreach(var texTmp in textmpArray)
				{
					if(!string.IsNullOrEmpty(texTmp))
					{
						if (texTmp.Contains ("UserFiles")) {
							AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texTmp, path = string.Empty  });
						} else {
							AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texTmp.Trim().ToLower(), path = string.Empty });
						}

					}
				}
			}else{
				
				if (texName.Contains ("UserFiles")) {
					AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texName, path = string.Empty });
				} else {
					AllNeedLoadTexQueue.Enqueue (new CommandTex () { command = texName.Trim().ToLower(), path = string.Empty });
				}
			}
			// Forces the queue to start even if a load is marked in progress.
			LoadNextFormModelList (true);
		}
		public void SetText1(string texName, string path="")
		{
			try {
				// Only synchronous exceptions from LoadTexture reach this catch; the queue is then
				// advanced so later commands still run.
				LoadTexture (texName, path);
			} catch (Exception ex)
			{
			   Debug.LogError("ex=="+ex.Message+ex.StackTrace+" texName="+texName+" path="+path);
			  
			   LoadNextFormModelList (true);
			}

		}
		/// <summary>
		/// 安卓贴图
		/// </summary>
		/// <param name="json"></param>
		public void SetTextAndroid1(string json)
		{
			TextureData[] datas = null;
			try {
				// Loads directly instead of queuing; JSON that fails to parse is logged and
				// dropped.
				datas= JsonConvert.DeserializeObject<TextureData[]>(json);
			} catch (Exception ex) {
				Debug.LogError("" + ex.Message + " json=" + json);
				return;
			}
			LoadTextureForAndroid (datas);

		}

		/// <summary>
		/// 安卓贴图
		/// </summary>
		/// <param name="json"></param>
		public void SetTextAndroid(string json)
		{
			SetTextAndroid2Param(json);
		}

		public void SetTextAndroid2Param(string json,bool isOut=true)
		{
			 TextureData[] datas = null;
            try {
				// The body check is a substring test on the raw JSON, so it matches anywhere in
				// the text. If deserialization then fails, the base models already enqueued stay
				// queued.
				if(json.Contains("body1"))
				{
					isMan=true;
					AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "c1_a_3-0", method = "S_Model" ,isOut=false});				
					AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "b1_aa_1-1", method = "S_Model",isOut=false });

				}else if(json.Contains("body2"))
				{
					isMan=false;
					AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "c1_a_3-0", method = "S_Model" ,isOut=false});				
					AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = "b1_aa_1-1", method = "S_Model" ,isOut=false});
				}
				datas= JsonConvert.DeserializeObject<TextureData[]>(json);
				for(int i=0;i<datas.Length;i++)
				{
					// An entry with no texName is skipped.
					if (!string.IsNullOrEmpty (datas [i].texName?.Trim ())) {
						// The texture name is lowercased for the command, while the path is kept
						// as given.
						CommandTex cTex = new CommandTex { command = datas [i].texName.Trim ().ToLower (), path = datas [i].path, isOut = isOut,sourceName=datas[i].texName};
						AllNeedLoadTexQueue.Enqueue (cTex);
					}
				}
			} catch (Exception ex) {
				Debug.LogError("" + ex.Message + " json=" + json);
				return;
			}
		}
		public void SetTextAndroid_back(string json)
		{
			TextureData[] datas = null;
			try {
				datas= JsonConvert.DeserializeObject<TextureData[]>(json);
				for(int i=0;i<datas.Length;i++)
				{
					if (!string.IsNullOrEmpty (datas [i].texName?.Trim ())) {
						CommandTex cTex = new CommandTex { command = datas [i].texName.Trim ().ToLower (), path = datas [i].path};
						AllNeedLoadTexQueue.Enqueue (cTex);
					}
				}
			} catch (Exception ex) {
				Debug.LogError("" + ex.Message + " json=" + json);
				return;
			}
			// Starts the queue only when no load is in progress.
			LoadNextFormModelList (false);
		}
		public void LoadTexture(string texName, string path = "")
		{
			AssetBundleController.assetController.isLoadTex = true;
			if (texName.Contains (",")) {
				AssetBundleController.assetController.isLoadTexArray = true;
				LoadTextureArray (texName);
			} else {
				AssetBundleController.assetController.isLoadTexArray = false;
				// Exact match "H_3" is loaded from Resources and applied to the "body" material
				// with no server request.
				if ("H_3".Equals (texName)) {
					ScalingOfModel.SM.ChangeTextureByOneMaterial(Resources.Load("Textures/H_3") as Texture2D, "body");
				} else {
					LoadTextureFromServer (texName, path);
				}
			}
		}

		public void LoadTextureForAndroid(TextureData[] datas)
		{
			AssetBundleController.assetController.isLoadTex = true;
			// Both branches call the same loader; only isLoadTexArray differs, being true for more
			// than one entry.
			if (datas.Length > 1) {
				AssetBundleController.assetController.isLoadTexArray = true;
				LoadTextureArrayForAndroid (datas);
			} else {
				AssetBundleController.assetController.isLoadTexArray = false;
				LoadTextureArrayForAndroid (datas);
			}
	
		}

		public void LoadTextureArray(string textureNames)
		{
			AssetBundleController.assetController.TexFlage = 0;
			string[] names = textureNames.Split (',');
			List<TextureData> list = new List<TextureData>();
			for(int i=0;i<names.Length;i++)
			{
				// Empty pieces are dropped, but names are not trimmed or lowercased here.
				if (!string.IsNullOrEmpty (names[i])) {
					TextureData tmp = new TextureData();
					tmp.texName = names [i];
					tmp.path = string.Empty;
					list.Add (tmp);
				}
			}
			AssetBundleController.assetController.LoadTextures (list.ToArray());
		}

		public void LoadTextureArrayForAndroid(TextureData[] textureNames)
		{
			AssetBundleController.assetController.TexFlage = 0;
			AssetBundleController.assetController.LoadTextures (textureNames);
		}

		private void LoadTextureFromServer(string texName, string path = "")
		{
			AssetBundleController.assetController.TexFlage = 0;
			AssetBundleController.assetController.LoadTexture (texName, path);
		}

		/// <summary>
		///调用动画测试
		/// </summary> 
		public void PlayAinm(string AnimName)
		{
			AnimationController.ac.PlayAnim(AnimName);
		}
        /// <summary>
        /// 停止动画
        /// </summary>
        /// <param name="AnimName"></param>
		public void PauseAinm(string AnimName)
		{
			// The AnimName argument is ignored; whatever is playing is paused.
			AnimationController.ac.Pause();
		}

		public void PlayStaticPose(string poseName)
		{
			// Names starting with "dress" are positioned as decorations and skip the pose logic.
			if(poseName.StartsWith ("dress")){
				DecorationsManager.instance.PositionModel(poseName);
				return;
			}
			try {
				 // "pose&3" plays pose "pose" and then applies camera preset 3, clamped to range.
				 // A non-integer index throws after the pose has started and is only logged.
				 if(poseName.IndexOf('&')!=-1){
					string[] nameMeg= poseName.Split ('&');
					AnimationController.ac.PlayCombinPoseByName (nameMeg[0]).WrapErrors ();
					int index= int.Parse(nameMeg[1]);
					ChangeCameraPos(index);
				}else{
					AnimationController.ac.PlayCombinPoseByName (poseName).WrapErrors ();
				}

			} catch (Exception ex) {
				//不做处理错误
				Debug.LogError(ex.Message);
			}
		}

		public void ClearMatch(string str)
		{
			 // The argument is ignored; all three managers are cleared in this order.
			 SpecialClothManager.instance.RemoveAll();
			TryOnManager.instance.RemoveAll ();
			 DecorationsManager.instance.RemoveAll();
		}

		public void ClearFace(string str)
		{
			AssetBundleController.assetController.ClearFace ();
		}

		public void setFullScreen(string fullScreen)
		{
			// Case-insensitive after trimming: "True " hides the status bar, and any other value
			// makes it translucent over content.
			if ("true".Equals (fullScreen.ToLower().Trim()))
			{
				AndroidStatusBar.statusBarState = AndroidStatusBar.States.Hidden;
			}else{
				AndroidStatusBar.statusBarState=AndroidStatusBar.States.TranslucentOverContent;
			}
		}
		public void setSroMyself(string sroMyself)
		{

			if("true".Equals (sroMyself.ToLower().Trim()))
			{
				// Both branches set AutoRotation; the flags decide whether all four orientations
				// are allowed or none.
				Screen.orientation=ScreenOrientation.AutoRotation;
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
				Screen.autorotateToPortrait = true;
				Screen.autorotateToPortraitUpsideDown = true;
			}else{
				Screen.orientation=ScreenOrientation.AutoRotation;
				Screen.autorotateToLandscapeLeft = false;
				Screen.autorotateToLandscapeRight = false;
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
			}
		}
		public void ClearMatchs(string matchname)
		{
			Debug.LogError ("The function is not implemented");
		}
		/// <summary>
		/// 加载穿戴两级的模型，如果不穿戴二级加载失败不影响一级的展示
		/// </summary>
		/// <param name="modelName"></param>
		public void ShowDouble(string modelName)
		{
			// Queued and left for Update to start; ShowDouble_bak additionally tries to start the
			// queue at once.
			AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = modelName.Trim().ToLower(), method = "ShowDouble" ,isOut=true ,sourceName=modelName});
		}
		public void ShowDouble_bak(string modelName)
		{
			AllNeedLoadModelQueue.Enqueue (new CommandModel () { command = modelName.Trim().ToLower(), method = "ShowDouble" });
			LoadNextFormModelList (false);
		}
		/// <summary>
		/// 加载穿戴两级的模型，如果不穿戴二级加载失败不影响一级的展示
		/// </summary>
		/// <param name="modelName"></param>
		public async void ShowDouble1(string modelName)
		{
			
			// Only the "e" decoration case is special-cased here, not special cloth, and it uses
			// LoadMultiple. Errors are logged and the queue is advanced.
			try {
				if (!string.IsNullOrEmpty (modelName) && !modelName.Contains(",") ) {
					string[] name=modelName.Split('_');
					if(modelName.StartsWith("e") && AvatarSys.instance.specialModel.specialType.Contains(name[1]) ){
						await DecorationsManager.instance.LoadMultiple(modelName,DecorationType.Single);
						return; 
					}
				}			
				AssetBundleController.assetController.LoadDoubleModel(modelName);
			} catch (Exception ex) {
				Debug.LogError("ex==="+ex.Message+ex.StackTrace);
				LoadNextFormModelList (true);
			}

		}

		/// <summary>
		/// 切换场景
		/// </summary>
		/// <param name="senceId"></param>
		public async void ChangeSence(string senceId)
		{
			// Format "anim-forest". For "3-7", scene 3 loads first and then SetText receives the
			// whole "3-7". A non-numeric anim part skips the scene change, and a string without
			// '-' skips the texture.
			string forestId=string.Empty;
			string animId = string.Empty;
			if(senceId.IndexOf("-")!=-1){
				string[] ids=senceId.Split('-');
				animId=ids[0];
				forestId=ids[1];
			}else{
				animId=senceId;
			}
			int animationId=-1;
			if(!int.TryParse(animId,out animationId)) animationId=-1;
			if(animationId!=-1){
				await AnimationController.ac.ChangeScence(animationId);
			}
			if(!string.IsNullOrEmpty(forestId)){
				SenceTextureManager.instance.SetText(senceId);
			}
		}

		public void SetSkyBoxDefault()
		{
			RenderSettings.skybox = skyMat;
			// Recomputes ambient lighting so it matches the new skybox.
			DynamicGI.UpdateEnvironment();
		}


		public void SetSkyBoxSnow()
		{
			RenderSettings.skybox = snowMat;
			// Same as SetSkyBoxDefault, but with the snow material.
			DynamicGI.UpdateEnvironment();
		}


}
