/*
 * Builds and drives a character model as a child of this GameObject: the skeleton prefab chosen by
 * Sex is instantiated, animation clips are added to it, and it is dressed from '|'-separated
 * equipment ID strings by swapping skinned mesh parts onto its bones. CurEquip holds the worn IDs
 * and is rewritten slot by slot by ChangeEquip, while dMount caches the model's "mount" transforms
 * that SetWing(bool) shows and hides. Effects, a foot effect and a wing attach at named transforms
 * found by GetMount. Equip must be set before Assemble, and most other members need the model
 * Assemble creates.
 */
#region 系统命名空间
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#endregion

/// <summary>
/// 玩家类
/// </summary>
public class Player : MonoBehaviour {

    /// <summary>
    /// 角色模型
    /// </summary>
    private GameObject goModle;

    /// <summary>
    /// 脚底粒子
    /// </summary>
    private GameObject goFootEffect;
    /// <summary>
    /// Bone the foot effect follows in Update; SetFootEffect points it at the model's BIPMOUNT
    /// bone, and SetMiss points it at the copy's bone for the length of a flash.
    /// </summary>
    private Transform goFootTrans;
    private GameObject goWing;
    /// <summary>
    /// Duplicate of the model that plays the lose action while the original is hidden during a miss
    /// flash.
    /// </summary>
    private GameObject goCopy;

    /// <summary>
    /// Only read by IsExsit here; nothing in this class adds to it.
    /// </summary>
    public List<BagItem> EquipList = new List<BagItem>();
    /// <summary>
    /// Model transforms whose names contain "mount"; SetWing(bool) toggles every one, and it is
    /// cleared whenever the model is destroyed.
    /// </summary>
    private List<Transform> dMount = new List<Transform>();

    #region Equip Property
    public byte Sex { get; set; }
    public string Nick { get; set; }
	public long ID { get; set; }
	public short Lev { get; set; }
	public int CurExp { get; set; }
	public int MaxExp { get; set; }
    public int Money { get; set; }
    public int Gold { get; set; }
	public int Power { get; set; }
    public short MaxPower { get; set; }
    public int Charm { get; set; }
    public int Vip { get; set; }
    /// <summary>
    /// Equip is the equipment string Assemble dresses the model with; Apparel starts CurEquip from
    /// it, and CurEquip then tracks what is worn.
    /// </summary>
    public string Equip { get; set; }
    public string Head { get; set; }
	public int Winbattle { get; set; }
    public string idiograph { get; set; }
    public string CurEquip { get; set; }
    public int MusicID { get; set; }
    public int Diff { get; set; }
    public bool Robot { get; set; }
    public int Score { get; set; }
    public int Seat { get; set; }
    public int Status { get; set; }
    public string City { get; set; }
    public int SmallBugle { get; set; }
    public int BigBugle { get; set; }
    /// <summary>
    /// True while a SetMiss flash runs, so Miss starts no second flash.
    /// </summary>
    public bool MissAction { get; set; }
    #endregion

    /// <summary>
    /// 初始化方法
    /// </summary>
    void Awake()
    {
        MissAction = false;
    }

    /// <summary>
    /// 跟随脚步位置更新脚底粒子
    /// </summary>
    void Update()
    {
        if (goFootEffect && goFootTrans)
        {
            Vector3 vPos = goFootTrans.transform.position;
            if (goModle)
            {
                // The effect takes the bone's x and z but the model root's height, keeping it at
                // foot level; with the bone at (1, 0.9, 2) and the model at y 0 it goes to (1, 0,
                // 2).
                vPos.y = goModle.transform.position.y;
                goFootEffect.transform.position = vPos;
            }
        }
    }

    /// <summary>
    /// 销毁方法结束所有协程
    /// </summary>
    void OnDestroy()
    {
        // Stops a running miss flash and timed effects together with this object, and takes the
        // flash's model copy with it.
        StopAllCoroutines();
        if (goCopy)
            Destroy(goCopy);
    }

    /// <summary>
    /// 装配玩家模型，并添加动作到动作集合链表
    /// </summary>
    /// <param name="vPos"></param>
    /// <param name="szMusicAction"></param>
    /// <returns></returns>
    public bool Assemble(Vector3 vPos, string szMusicAction)
    {
		//重置模型
        if (goModle)
        {
            // As in ResetPlayerModle: its mounts leave the cache, and it is detached so that the
            // new parts' bone lookup cannot find it before it goes at the end of the frame.
            ClearMount();
            goModle.transform.parent = null;
            Destroy(goModle);
            goModle = null;
        }
		
		try
        {
			// The skeleton asset is looked up by Sex's number as a string, so Sex 1 looks up "1".
			UnityEngine.Object prefab = GameSupport.GetResourceManager().QueryAsset(WUrl.GetSkeletonURL(Sex.ToString()));
            if (!prefab)
                throw new System.NullReferenceException(Sex.ToString());
			
			goModle = Instantiate(prefab) as GameObject;
			if(goModle == null)
                throw new System.NullReferenceException(szMusicAction);

            // Any transform of the new model with "mount" anywhere in its name is cached for
            // SetWing(bool).
            Transform[] tList = goModle.GetComponentsInChildren<Transform>();
            foreach (Transform tItem in tList)
            {
                if (tItem.name.Contains("mount"))
                    dMount.Add(tItem);
            }

            // Parenting keeps the world position; SetPostion at the end then places the model.
            goModle.transform.parent = gameObject.transform;

            //添加动作
            string[] dictAction = {(Sex == (int)GENDER.FEMALE) ? "NvStand" : "NanStand", PlayeDef.LOSACTION, szMusicAction};
            foreach(string sz in dictAction)
                AddAction(sz);
			
            // Equip must be set before this call; a null or malformed string throws inside
            // Apparel, and Assemble returns false.
            Apparel(Equip);

            //设置位置
            SetPostion(vPos);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			// The model may then be null or only partly dressed.
			return false;
		}
		
		return true;
    }

    /// <summary>
    /// 装配玩家模型，并添加动作到动作集合链表
    /// </summary>
    /// <param name="vPos"></param>
    /// <param name="vScale"></param>
    /// <param name="vEulerAngles"></param>
    /// <returns></returns>
    public bool Assemble(Vector3 vPos, Vector3 vScale, Vector3 vEulerAngles)
    {
		//重置模型
        if (goModle)
        {
            ClearMount();
            goModle.transform.parent = null;
            Destroy(goModle);
            goModle = null;
        }

        try
        {
			UnityEngine.Object prefab = GameSupport.GetResourceManager().QueryAsset(WUrl.GetSkeletonURL(Sex.ToString()));
            if (!prefab)
                throw new System.NullReferenceException(Sex.ToString());

            goModle = Instantiate(prefab) as GameObject;
            if (!goModle)
                throw new System.NullReferenceException(Sex.ToString());

            Transform[] tList = goModle.GetComponentsInChildren<Transform>();
            foreach (Transform tItem in tList)
            {
                if (tItem.name.Contains("mount"))
                    dMount.Add(tItem);
            }

            goModle.transform.parent = gameObject.transform;
			// This overload sets scale and rotation relative to this GameObject and adds only the
			// stand clip, so PlayAction with the lose or a music action finds no clip on the
			// model.
			goModle.transform.localScale = vScale;
			goModle.transform.localEulerAngles = vEulerAngles;
			
            string[] dictAction = { (Sex == (int)GENDER.FEMALE) ? "NvStand" : "NanStand" };
            foreach (string sz in dictAction)
                AddAction(sz);

            Apparel(Equip);

            // Scans the dressed model once more, so mount transforms on parts Apparel added also
            // enter dMount, alongside the ones added above.
            CacheMount(goModle);

            //设置位置
            SetPostion(vPos);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Appends without clearing the cache first.
    /// </summary>
    private void CacheMount(GameObject goItem)
    {
        Transform[] tList = goItem.GetComponentsInChildren<Transform>();
        foreach (Transform tItem in tList)
        {
            if (tItem.name.Contains("mount"))
                dMount.Add(tItem);
        }
    }

    /// <summary>
    /// Only forgets the cached transforms; destroying them is left to the model's Destroy.
    /// </summary>
    private void ClearMount()
    {
        dMount.Clear();
    }

    /// <summary>
    /// 设置位置
    /// </summary>
    /// <param name="vPos"></param>
    public void SetPostion(Vector3 vPos)
    {
        // Like SetScale and SetEulerAngles, does nothing while there is no model.
        if (goModle)
            goModle.transform.position = vPos;
    }

    /// <summary>
    /// 设置角色大小
    /// </summary>
    /// <param name="vScale"></param>
    public void SetScale(Vector3 vScale)
    {
        if (goModle)
            goModle.transform.localScale = vScale;
    }
	
    /// <summary>
    /// 设置角色放向
    /// </summary>
    /// <param name="euler"></param>
    public void SetEulerAngles(Vector3 euler)
    {
        if (goModle)
			goModle.transform.localEulerAngles = euler;
    }
	
    /// <summary>
    /// 角色显示开关
    /// </summary>
    /// <param name="bFlag"></param>
    public void SetActive(bool bFlag)
    {
        try
        {
            if (!goModle)
                throw new System.NullReferenceException();

            // Showing the model restarts the stand animation; without a model only a warning with
            // the stack trace is logged.
            goModle.SetActive(bFlag);
            if (bFlag)
                Stand();
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace);
        }
    }

    /// <summary>
    /// 检查模型是否存在，存在返回true
    /// </summary>
    /// <returns></returns>
    public bool IsModle()
    {
        // Unity's bool conversion also treats a destroyed model as absent.
        return (goModle)?true:false;
    }

    /// <summary>
    /// 返回模型指向
    /// </summary>
    public GameObject Modle
    {
        get
        {
            return goModle;
        }
    }
	
    /// <summary>
    /// 重置模型
    /// </summary>
    public void ResetPlayerModle()
    {
        // Removes the model, wing and foot effect; a miss copy and the equipment strings are left
        // as they are.
        if (goModle)
        {
            dMount.Clear();
            goModle.transform.parent = null;
            Destroy(goModle);
            goModle = null;
        }

        if (goWing)
        {
            Destroy(goWing);
            goWing = null;
        }

        if (goFootEffect)
        {
            Destroy(goFootEffect);
            goFootEffect = null;
        }
    }

    /// <summary>
    /// 添加一个动作名称，用于切换动作时检查是否存在
    /// </summary>
    /// <param name="szAction"></param>
    public void AddAction(string szAction)
    {
        try
        {
			// The clip comes from an Animation asset looked up by the action name and must carry a
			// clip of that same name; with no model, or a model without an Animation component,
			// nothing is added, and failures are only logged.
			Animation script = GameSupport.GetResourceManager().QueryAsset(WUrl.GetActionURL(szAction)) as Animation;
            if (!script)
                throw new System.NullReferenceException(szAction);

            AnimationClip clip = script.GetClip(szAction);
			if(!clip)
                throw new System.NullReferenceException(szAction);

			if(goModle)
			{
                if (goModle.animation != null)
                {
                    goModle.animation.AddClip(clip, clip.name);
                    // Stop halts every animation on the model, so after Assemble it stays idle
                    // until Stand or PlayAction cross-fades in a clip.
                    goModle.animation.Stop();
                }
			}
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="szName"></param>
    public void PlayAction(string szName)
    {
        if (!goModle)
            throw new System.NullReferenceException();

        // Throws when there is no model, unlike the setters above, which skip silently.
        goModle.animation.CrossFade(szName);
    }

    /// <summary>
    /// 播放待立动作
    /// </summary>
    public void Stand()
    {
        if (!goModle)
            throw new System.NullReferenceException();

        goModle.animation.CrossFade((Sex == (int)GENDER.FEMALE) ? "NvStand" : "NanStand");
    }

    /// <summary>
    /// 设置失败动作，在动作过程中身体闪烁
    /// </summary>
    public void Miss()
    {
        try
        {
            if (!goModle)
                throw new System.NullReferenceException();
            // The flag is set here and cleared at the end of SetMiss, so calls during the
            // one-second flash are dropped.
            if (!MissAction)
            {
                StartCoroutine(SetMiss());
                MissAction = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// 闪烁时间
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetMiss()
    {
        // The copy is made while the original is still visible, so it keeps its renderers and
        // attached parts and plays the lose action while the original is hidden; the foot effect
        // follows the copy's bone meanwhile.
        goCopy = Instantiate(goModle) as GameObject;
        if(goCopy)
        {
            goFootTrans = GetMount(goCopy, PlayeDef.BIPMOUNT);
            if(!goFootTrans)
                throw new System.NullReferenceException();

            goCopy.animation.CrossFade(PlayeDef.LOSACTION);
        }

        // Only the original's skinned meshes are disabled here, and these same renderers are
        // enabled again after the wait.
        SkinnedMeshRenderer[] smrList = goModle.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer smr in smrList)
            smr.enabled = false;

        // Hides the original's cached mount transforms and everything parented below them.
        SetWing(false);

        yield return new WaitForSeconds(1);

        // The copy goes first, so a model reset or rebuilt meanwhile cannot leave it behind. It
        // goes at the end of the frame, after the foot effect is pointed back at the original.
        Destroy(goCopy);

        SetWing(true);
        
        MissAction = false;

        foreach (SkinnedMeshRenderer smr in smrList)
            smr.enabled = true;

        // Point the foot effect back at the original before the copy is gone, or the effect
        // stops moving.
        goFootTrans = GetMount(PlayeDef.BIPMOUNT);
        if (!goFootTrans)
            throw new System.NullReferenceException();
    }

    /// <summary>
    /// 装配角色装备
    /// </summary>
    /// <param name="equip"></param>
    /// <returns></returns>
    public bool Apparel(string equip)
    {
        EquipManager em = GameSupport.GetEquipManager();
        if (!em)
            throw new System.NullReferenceException();

        // The player then wears exactly equip: CurEquip starts from it, and a wing it lacks comes off.
        CurEquip = equip;
        if (goWing)
            Destroy(goWing);

        // Equip is a '|'-separated list of equipment IDs, such as "101|205". Empty entries are
        // skipped; a non-numeric entry makes Convert throw.
        string[] strArray = equip.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
        // Each ID is resolved through the equipment manager and applied by ChangeEquip, which also
        // rewrites its slot in CurEquip.
        foreach (string sEquip in strArray)
        {
            EquipItem equipItem = em.Query(Convert.ToInt32(sEquip));
			ChangeEquip(equipItem);
        }

        // Stand throws when there is no model, so Apparel needs an assembled model.
        Stand();

        return true;
    }
	
    /// <summary>
    /// 设置翅膀显示
    /// </summary>
    /// <param name="bFlage"></param>
    public void SetWing(bool bFlage)
    {
        try
        {
            // A cached transform whose object was destroyed makes the loop throw; the warning is
            // logged and the remaining entries keep their state.
            foreach (Transform tItem in dMount)
                tItem.gameObject.SetActive(bFlage);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// 检查装备是否存在
    /// </summary>
    /// <param name="nID"></param>
    /// <returns></returns>
    public bool IsExsit(int nID)
    {
        foreach (BagItem item in EquipList)
        {
            // Linear search on itemid; an empty list gives false.
            if (item.itemid == nID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 获取挂接点
    /// </summary>
    /// <returns></returns>
    public Transform GetMount(string szName)
    {
        // Returns the first transform whose name matches exactly, in depth-first order with the
        // model root itself first, or null; it needs a model, as goModle is used without a check.
        Transform[] tList = goModle.GetComponentsInChildren<Transform>();
        foreach (Transform trans in tList)
        {
            if (trans.name == szName)
                return trans;
        }

        return null;
    }

    public Transform GetMount(GameObject goItem, string szName)
    {
        // Same search in any object; SetMiss uses it on the copy.
        Transform[] tList = goItem.GetComponentsInChildren<Transform>();
        foreach (Transform trans in tList)
        {
            if (trans.name == szName)
                return trans;
        }

        return null;
    }

    public bool AppEquip(int nID)
    {
        EquipManager em = GameSupport.GetEquipManager();
        if (!em)
            throw new System.NullReferenceException();

        EquipItem equip = em.Query(nID);

        // Type 5 items skip the suit logic and go straight to ChangeEquip's wing path.
        if (equip.Type != 5)
        {
            if (equip.Suit.Length > 0)
            {
                //套装
                string[] strArray = equip.Suit.Split('|');
                foreach (string sEquip in strArray)
                {
                    EquipItem equipItem = em.Query(Convert.ToInt32(sEquip));
                    ChangeEquip(equipItem);
                }
            }
            else
            {
                //服饰或帽子
                if (equip.Type == 0 || equip.Type == 4)
                {
                    //检查当前装备是否存在套装
                    string[] strArray = CurEquip.Split('|');
                    // For types 0 and 4, if any worn item has a suit, ResetEquip first puts the
                    // default parts back, then the new piece is applied over them.
                    foreach (string sEquip in strArray)
                    {
                        EquipItem equipItem = em.Query(Convert.ToInt32(sEquip));
                        //存在套装
                        if (equipItem.Suit.Length > 0)
                        {
                            //先恢复默认装备
                            ResetEquip();
                            break;
                        }
                    }
                }
            }

            ChangeEquip(equip);
        }
        else
        {
            ChangeEquip(equip);
        }
        return true;
    }

    public void ResetEquip()
    {
        EquipManager em = GameSupport.GetEquipManager();
        if (!em)
            throw new System.NullReferenceException();

        // The default string is chosen by Sex like the stand clip; each ID is applied except items
        // of type 2.
        string sz = (Sex == (int)GENDER.FEMALE) ? EquipManager.DefaultEquip.FEMAIL : EquipManager.DefaultEquip.MAILE;
        string[] strArray = sz.Split('|');
        foreach (string sEquip in strArray)
        {
            EquipItem equipItem = em.Query(Convert.ToInt32(sEquip));
            //不包括饰品
            if (equipItem.Type != 2)
                ChangeEquip(em.Query(Convert.ToInt32(sEquip)));
        }
    }

    /// <summary>
    /// 更新装备
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool ChangeEquip(EquipItem item)
    {
        if (item.Type != 5)
        {
            // Non-type-5 items are skinned mesh parts: the bundle is found by the full name and
            // the asset by the second '_'-separated segment. For a name "x_y-z" the asset is "y-z"
            // and the part slot is "x_y", the text before the first '-'. A name with no '_' makes
            // sList[1] throw.
            AssetBundle bundle = GameSupport.GetResourceManager().QueryAssetBundle(WUrl.GetEquipURL(item.Name));
            if (!bundle)
                throw new System.NullReferenceException();

            string[] sList = item.Name.Split('_');
            GameObject goItem = bundle.Load(sList[1]) as GameObject;
            if (!goItem)
                throw new System.NullReferenceException(sList[1]);

            SkinnedMeshRenderer smr = goItem.GetComponent<SkinnedMeshRenderer>();
			if (smr != null)
			{
                string[] strArray = item.Name.Split('-');
                // Any model child already named after the slot is destroyed at the end of the
                // frame, and the new part takes that name so the next change of the same slot
                // finds it.
                Transform[] tList = goModle.GetComponentsInChildren<Transform>();
                foreach (Transform t in tList)
                {
                    if (strArray[0] == t.name)
                        Destroy(t.gameObject);
                }

                //创建部件实例
                GameObject partObject = Instantiate(goItem) as GameObject;
                if (partObject)
                {
                    partObject.name = strArray[0];
                    partObject.transform.parent = goModle.transform;

                    //设置骨骼
                    StringHolder holder = bundle.Load(ToolsNameDef.BONE_NAME) as StringHolder;
                    if(!holder)
                        throw new System.NullReferenceException();

                    List<Transform> boneList = new List<Transform>();
                    // Each bone name in the bundle's list is matched to the first transform of
                    // that name under this GameObject, which holds the model; names with no match
                    // add nothing, so the bone array follows the list minus those.
                    foreach (string szBone in holder.content)
                    {
                        Transform[] tArray = base.GetComponentsInChildren<Transform>();
                        foreach (Transform t in tArray)
                        {
                            if (t.name == szBone)
                            {
                                boneList.Add(t);
                                break;
                            }
                        }
                    }

                    //更新模型信息
                    SkinnedMeshRenderer partRenderer = partObject.GetComponent<SkinnedMeshRenderer>();
					if (partRenderer != null)
					{
                        // The new part gets the asset's mesh and materials and is bound to the
                        // model's bones, so it deforms with the skeleton.
                        partRenderer.sharedMesh = smr.sharedMesh;
                        partRenderer.bones = boneList.ToArray();
                        partRenderer.materials = smr.materials;
					}
                }
            }
        }
        else
        {
            // Type 5 items go to AppMount, which returns true in every case; the ID is appended to
            // CurEquip only when no worn item has the same type.
            if (AppMount(item))
            {
                //保存当前装备
                if (!(IsTypeExsit(item)))
                    CurEquip += "|" + item.ID;
            }
        }

        EquipManager em = GameSupport.GetEquipManager();
        if (!em)
            throw new System.NullReferenceException();

        // Then the first worn ID whose item has the same type is replaced: with CurEquip "101|205"
        // and item 208 sharing 205's type, it becomes "101|208". A non-type-5 item of a type not
        // worn leaves CurEquip unchanged, and an empty CurEquip makes Convert throw.
        string[] szList = CurEquip.Split('|');
        for (int i = 0; i < szList.Length; ++i)
        {
            EquipItem equip = em.Query(Convert.ToInt32(szList[i]));
            if (equip.Type == item.Type)
            {
                szList[i] = item.ID.ToString();
                break;
            }
        }

        string sz = string.Empty;
        foreach (string t in szList)
            sz += t + "|";

        // Rejoins with '|' and drops the trailing separator.
        CurEquip = sz.Remove(sz.Length - 1);

        Debug.Log(">> Change current equip to : " + CurEquip);

        return true;
    }

    /// <summary>
    /// 检查是否为同类装备
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool IsTypeExsit(EquipItem item)
    {
        EquipManager em = GameSupport.GetEquipManager();
        if (!em)
            throw new System.NullReferenceException();

        // True when any worn ID resolves to an item of the same type.
        string[] equip = CurEquip.Split('|');
        foreach (string sz in equip)
        {
            EquipItem item2 = em.Query(Convert.ToInt32(sz));
            if (item2.Type == item.Type)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 添加一个特效到角色身上，或更换特效
    /// </summary>
    /// <param name="nResourceID"></param>
    public void AppEffect(int nResourceID)
    {
        try
        {
            EffectItem item = GameSupport.GetEffectManager().Query(nResourceID);

            //临时带剪辑的粒子效果
            if (item.Duration > 0)
            {
                // Effects with a positive Duration are placed by SetAppEffect and destroyed after
                // that many seconds; the others stay until DelEffect finds them by the resource ID
                // name set below.
                StartCoroutine(SetAppEffect(item));
            }
            else
            {
                UnityEngine.Object o = GameSupport.GetResourceManager().QueryAsset(WUrl.GetEffectURL(item.Name));
                if (!o)
                    throw new System.NullReferenceException(item.Name);

                GameObject goItem = Instantiate(o) as GameObject;
                if (goItem)
                {
                    // Placed at zero local offset under the mount named by the effect item.
                    Transform parent = GetMount(item.Mount);
                    if (!parent)
                        throw new System.NullReferenceException(item.Mount);

                    goItem.transform.name = nResourceID.ToString();
                    goItem.transform.parent = parent;
                    goItem.transform.localPosition = Vector3.zero;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 添加脚底特效
    /// </summary>
    /// <param name="nResourceID"></param>
    public void SetFootEffect(int nResourceID)
    {
        try
        {
            // Replaces any previous foot effect; the old one is destroyed at the end of the frame.
            if (goFootEffect)
                Destroy(goFootEffect);

            EffectItem item = GameSupport.GetEffectManager().Query(nResourceID);

            UnityEngine.Object o = GameSupport.GetResourceManager().QueryAsset(WUrl.GetEffectURL(item.Name));
            if (!o)
                throw new System.NullReferenceException(item.Name);

            // The foot effect is not parented, so its localPosition is a world position, and
            // Update moves it onto the bone from the next frame.
            goFootEffect = Instantiate(o) as GameObject;
            if (goFootEffect)
            {
                // Needs the model's BIPMOUNT bone; without it the new effect stays put, as Update
                // moves it only while goFootTrans is set.
                goFootTrans = GetMount(PlayeDef.BIPMOUNT);
                if (!goFootTrans)
                    throw new System.NullReferenceException();

                goFootEffect.transform.name = nResourceID.ToString();
                goFootEffect.transform.localPosition = Vector3.zero;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 销毁玩家特效
    /// </summary>
    /// <param name="nResourceID"></param>
    public void DelEffect(int nResourceID)
    {
        if (goModle)
        {
            // Destroys only the first descendant of the model named by the ID; the foot effect is
            // no child of the model and is never found here.
            Transform[] tList = goModle.GetComponentsInChildren<Transform>();
            Debug.Log(tList.Length);
            foreach (Transform trans in tList)
            {
                if (trans.name == nResourceID.ToString())
                {
                    Destroy(trans.gameObject);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 装配特效
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private IEnumerator SetAppEffect(EffectItem item)
    {
        UnityEngine.Object o = GameSupport.GetResourceManager().QueryAsset(WUrl.GetEffectURL(item.Name));
        if (!o)
            throw new System.NullReferenceException(item.Name);

        GameObject goItem = Instantiate(o) as GameObject;
        if (!goItem)
            throw new System.NullReferenceException(item.Name);

        Transform parent = GetMount(item.Mount);
        if(!parent)
            throw new System.NullReferenceException(item.Mount);

        // Named by the effect item's ID, while AppEffect names permanent effects by the resource
        // ID it was given.
        goItem.transform.name = item.ID.ToString();
        goItem.transform.parent = parent;
        goItem.transform.localPosition = Vector3.zero;

        // The instance is destroyed after Duration seconds unless the coroutine is stopped first.
        yield return new WaitForSeconds(item.Duration);

        Destroy(goItem);
    }

    /// <summary>
    /// 添加一个坐骑
    /// </summary>
    /// <param name="nResourceID"></param>
    public void AppMount(int nResourceID)
    {
        try
        {
            // The old wing goes, as in AppMount(EquipItem).
            if (goWing)
                Destroy(goWing);

            EquipItem item = GameSupport.GetEquipManager().Query(nResourceID);
            // Attaches the wing without recording its ID in CurEquip; only ChangeEquip's call of
            // the other overload leads to that.
            StartCoroutine(SetWing(item));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// 添加一个坐骑
    /// </summary>
    /// <param name="item"></param>
    public bool AppMount(EquipItem item)
    {
        try
        {
            //删除老坐骑
            if (goWing)
                Destroy(goWing);

            // Returns true in every case, also after a logged failure; ChangeEquip uses this
            // result to append the wing to CurEquip.
            StartCoroutine(SetWing(item));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return true;
    }

    /// <summary>
    /// 添加一个碰撞体，能鼠标拖拽玩家 
    /// </summary>
    public void ActiveWithMouse()
    {
        if (goModle)
        {
            // Adds a UIPanel, a capsule collider and a SpinWithMouse turning the model; the
            // capsule centred 1.15 up with height 2.54 spans -0.12 to 2.42 on the model's local y
            // axis.
            goModle.AddComponent<UIPanel>();

            CapsuleCollider collider = goModle.AddComponent<CapsuleCollider>();
            if (collider != null)
            {
                collider.center = new Vector3(-0.01f, 1.15f, 0);
                collider.radius = 0.42f;
                collider.height = 2.54f;
            }


            SpinWithMouse spin = goModle.AddComponent<SpinWithMouse>();
            if (spin != null)
                spin.target = goModle.transform;
        }
    }

	/// <summary>
	/// 添加一个翅膀到角色身上
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	private IEnumerator SetWing(EquipItem item)
	{
		// All loading and attaching runs before the single yield, so the wing is in place when
		// StartCoroutine returns; the coroutine only ends a frame later.
		UnityEngine.Object o = GameSupport.GetResourceManager().QueryAsset(WUrl.GetEquipURL(item.Name));
        if (!o)
            throw new System.NullReferenceException(item.Name);

		//创建临时对象
		goWing = Instantiate(o) as GameObject;
		if (goWing)
		{
			// 获取挂接点
            Transform parent = GetMount(item.Mount);
			if(!parent)
                throw new System.NullReferenceException(item.Mount);
			//设置临时对象名称
            goWing.transform.name = item.ID.ToString();
			//设置临时对象父节点
			goWing.transform.parent = parent;
			//设置临时对象位置
			goWing.transform.localPosition = Vector3.zero;
            // The wing sits at the mount's origin at 0.8 scale, and its local rotation is copied
            // from the mount's own local rotation.
            goWing.transform.localScale = Vector3.one * 0.8f;
			goWing.transform.localEulerAngles = parent.localEulerAngles;
		}
        yield return 0;
	}
}
