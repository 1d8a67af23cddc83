/*
 * Runs a scripted dialogue window: a static factory loads the window prefab, hands it a list of
 * dialog entries and parents it under the main panel. The static g_Instance holds the current
 * window. Awake reads the two portrait sprites as authored to derive the focus and unfocus colors
 * and depths. Start shows entry 0, and each later call to NextDialog or SkipDialog advances the
 * shared index through SetDialog. SetDialog starts the slide-in and fade coroutines, and the
 * window destroys itself once the list runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;

public class DialogWnd : MonoBehaviour
{
    /// <summary>
    /// Set by CreateDialogWnd and cleared when the last entry closes; each new creation overwrites
    /// it.
    /// </summary>
    public static DialogWnd g_Instance = null;
    
    protected List<_DIALOGDATA_> m_DialogDatas;
    /// <summary>
    /// Position in m_DialogDatas of the entry on screen; SkipDialog sets it to Count to force the
    /// closing branch.
    /// </summary>
    protected int m_Index;
    
    protected UITexture m_Background;
    public UILabel m_Title;
    public UILabel m_Talker;
    public UILabel m_Content;
    public UISprite m_Left;
    public UISprite m_Right;
    public UISprite m_Press;
    public UIButtonMessage m_Skip;
    
    /// <summary>
    /// The four focus fields are fixed once in Awake from the sprites' authored state and reused
    /// for every entry.
    /// </summary>
    protected Color m_FocusColor;
    protected Color m_UnfocusColor;
    protected float m_FocusDepth;
    protected float m_UnfocusDepth;
    
    /// <summary>
    /// Time the current entry was set; Update measures the press-icon blink phase from it, so each
    /// new entry restarts the blink.
    /// </summary>
    float m_Time;
    
    public static void CreateDialogWnd(uint dialog, bool skippable)
    {
        // Builds the entry list with _DIALOGDATA_.Range for the given id and delegates to the list
        // overload.
        CreateDialogWnd(_DIALOGDATA_.Range(dialog), skippable);
    }
    
    public static void CreateDialogWnd(List<_DIALOGDATA_> list, bool skippable)
    {
        // An empty list creates no window and leaves g_Instance unchanged.
        if (list.Count <= 0) return;
        // Instantiate runs Awake immediately, but Start only runs later, so the list and index
        // assigned below are in place before Start shows entry 0.
        g_Instance = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/MaidWnd/DialogWnd"))).GetComponent<DialogWnd>();
        g_Instance.m_DialogDatas = list;
        g_Instance.m_Index = 0;
        g_Instance.transform.parent = GData.m_MainPanel.transform;
        g_Instance.m_Skip.gameObject.SetActive(skippable);
        // Hides the title box only when the first entry has no title; SetDialog reopens it for any
        // later entry that has one.
        if (list[0].pTitle == string.Empty)
        {
            g_Instance.m_Title.transform.parent.gameObject.SetActive(false);
        }
    }
    
    // Use this for initialization
    void Awake ()
    {
        m_Left.gameObject.SetActive(false);
        m_Right.gameObject.SetActive(false);
        
        // The brighter of the two authored colors becomes the focus color; when both are equally
        // bright, the right sprite's color is used.
        if (m_Left.color.grayscale > m_Right.color.grayscale)
        {
            m_FocusColor = m_Left.color;
            m_UnfocusColor = m_Right.color;
        }
        else
        {
            m_FocusColor = m_Right.color;
            m_UnfocusColor = m_Left.color;
        }
        
        // The smaller local z becomes the focus depth; SetDialog gives it to whichever side is
        // speaking.
        if (m_Left.transform.localPosition.z < m_Right.transform.localPosition.z)
        {
            m_FocusDepth = m_Left.transform.localPosition.z;
            m_UnfocusDepth = m_Right.transform.localPosition.z;
        }
        else
        {
            m_FocusDepth = m_Right.transform.localPosition.z;
            m_UnfocusDepth = m_Left.transform.localPosition.z;
        }
    }
    
    void Start()
    {
        SetDialog(m_DialogDatas[m_Index]);
    }
    
    void Update()
    { 
        // Splits a 0.6 s cycle into two halves; for example, 0.45 s after SetDialog, delta is
        // 0.45, which is above 0.3, so "0116" shows.
        float delta = (Time.time - m_Time) % 0.6f;
        if (delta <= 0.3f)
        {
            m_Press.spriteName = "0115";
        }
        else
        {
            m_Press.spriteName = "0116";
        }
        
        m_Press.MakePixelPerfect();
    }
    
    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus07"));
    }
    
    void OnDestroy()
    {
        // Closing the window hands music playback back to the main screen.
        MainScreenControll.g_Instance.OnMusic();
    }
    
    public void SetDialog(_DIALOGDATA_ dialogdata)
    {
        m_Time = Time.time;
        
        // An empty title leaves the previous title text and box as they were.
        if (dialogdata.pTitle != string.Empty)
        {
            m_Title.text = dialogdata.pTitle;
            m_Title.transform.parent.gameObject.SetActive(true);
        }
        
        // A named background replaces any earlier one and is placed with a top pivot at y 640.
        if (dialogdata.pBackground != string.Empty)
        {
            if (m_Background != null)
            {
                Destroy(m_Background.gameObject);
            }
            
            m_Background = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject(dialogdata.pBackground))).GetComponent<UITexture>();
            m_Background.gameObject.layer = this.gameObject.layer;
            m_Background.transform.parent = this.transform;
            m_Background.pivot = UIWidget.Pivot.Top;
            m_Background.transform.localPosition = new Vector3(0f, 640f, 0f);
        }
        else if (m_Background == null)
        {
            m_Background = new GameObject().AddComponent<UITexture>();
            m_Background.transform.parent = this.transform;
            m_Background.gameObject.layer = this.gameObject.layer;
            m_Background.transform.localScale = new Vector3(2048f, 2048f, 1f);
            m_Background.shader = Shader.Find("TELRELIN/Single");
            m_Background.mainTexture = null;
            m_Background.color = new Color32(0, 0, 0, 192);
        }
                
        // nPos 1 is the left side, 2 is the right side, and 3 is the right sprite moved to x 0;
        // any other value changes neither portrait, and the checks below then unfocus both.
        if (dialogdata.nPos == 1)
        {
            m_Left.transform.localPosition = new Vector3(m_Left.transform.localPosition.x, m_Left.transform.localPosition.y, m_FocusDepth);
            m_Right.transform.localPosition = new Vector3(m_Right.transform.localPosition.x, m_Right.transform.localPosition.y, m_UnfocusDepth);
            
            // A hidden sprite slides in; the same character fades back to focus; a different
            // character gets the focus color at once.
            if(!m_Left.gameObject.activeInHierarchy)
            {
                StartCoroutine(Enter(m_Left));
            }
            
            else if (m_Left.spriteName == dialogdata.pSprite + "head")
            {
                StartCoroutine(Focus(m_Left));
            }
            
            else
            {
                m_Left.color = m_FocusColor;
            }
            
            // An empty pAtlas leaves the sprite with no atlas, which also keeps it out of the
            // unfocus step below.
            m_Left.atlas = (dialogdata.pAtlas == string.Empty) ? null : GData.dataLoadManager.LoadObject(dialogdata.pAtlas).GetComponent<UIAtlas>();
            m_Left.spriteName = dialogdata.pSprite + "head";
            m_Left.MakePixelPerfect();
        }
        else if (dialogdata.nPos == 2)
        {
            m_Right.transform.localPosition = new Vector3(m_Right.transform.localPosition.x, m_Right.transform.localPosition.y, m_FocusDepth);
            m_Left.transform.localPosition = new Vector3(m_Left.transform.localPosition.x, m_Left.transform.localPosition.y, m_UnfocusDepth);
            
            if (!m_Right.gameObject.activeInHierarchy)
            {
                StartCoroutine(Enter(m_Right));
            }
            
            else if(m_Right.spriteName == dialogdata.pSprite + "head")
            {
                StartCoroutine(Focus(m_Right));
            }
            
            else
            {
                m_Right.color = m_FocusColor;
            }
            
            m_Right.atlas = (dialogdata.pAtlas == string.Empty) ? null : GData.dataLoadManager.LoadObject(dialogdata.pAtlas).GetComponent<UIAtlas>();
            m_Right.spriteName = dialogdata.pSprite + "head";
            m_Right.MakePixelPerfect();
        }
        else if (dialogdata.nPos == 3)
        {
            // Centres the right sprite horizontally for this position.
            m_Right.transform.localPosition = new Vector3(0f, m_Right.transform.localPosition.y, m_FocusDepth);
            m_Left.transform.localPosition = new Vector3(m_Left.transform.localPosition.x, m_Left.transform.localPosition.y, m_UnfocusDepth);
            
            if (!m_Right.gameObject.activeInHierarchy)
            {
                StartCoroutine(Enter(m_Right));
            }
            
            else if(m_Right.spriteName == dialogdata.pSprite + "head")
            {
                StartCoroutine(Focus(m_Right));
            }
            
            else
            {
                m_Right.color = m_FocusColor;
            }
            
            m_Right.atlas = (dialogdata.pAtlas == string.Empty) ? null : GData.dataLoadManager.LoadObject(dialogdata.pAtlas).GetComponent<UIAtlas>();
            m_Right.spriteName = dialogdata.pSprite + "head";
            m_Right.MakePixelPerfect();
        }
        
        // The silent side fades out only if it is visible and has an atlas.
        if (dialogdata.nPos != 1 && m_Left.gameObject.activeInHierarchy && m_Left.atlas != null)
        {
            StartCoroutine(Unfocus(m_Left));
        }
        if ((dialogdata.nPos != 2 && dialogdata.nPos != 3 ) && m_Right.gameObject.activeInHierarchy && m_Right.atlas != null)
        {
            StartCoroutine(Unfocus(m_Right));
        }
                
        // The name "user" is replaced by the player's name.
        m_Talker.text = (dialogdata.pName == "user") ? GData.PlayerParams.m_pName : dialogdata.pName;
        m_Content.text = dialogdata.pText;
    }
    
    IEnumerator Unfocus(UISprite sprite)
    {
        // Starts the fade from the sprite's current brightness, so an interrupted fade resumes;
        // for example, halfway (t 0.5) leaves 0.075 s, and already unfocused (t 1) skips the loop.
        float t = Mathf.InverseLerp(m_FocusColor.grayscale, m_UnfocusColor.grayscale, sprite.color.grayscale);
        float time = Time.time - 0.15f * t;
        while((Time.time - time) < 0.15f)
        {
            t = (Time.time - time) / 0.15f;
            sprite.color = Color.Lerp(m_FocusColor, m_UnfocusColor, t);
            yield return null;
        }
        sprite.color = m_UnfocusColor;
    }
    
    IEnumerator Focus(UISprite sprite)
    {
        // Mirror of Unfocus, interpolating from unfocus to focus over 0.15 s.
        float t = Mathf.InverseLerp(m_UnfocusColor.grayscale, m_FocusColor.grayscale, sprite.color.grayscale);
        float time = Time.time - 0.15f * t;
        while ((Time.time - time) < 0.15f)
        {
            t = (Time.time - time) / 0.15f;
            sprite.color = Color.Lerp(m_UnfocusColor, m_FocusColor, t);
            yield return null;
        }
        sprite.color = m_FocusColor;
    }
    
    IEnumerator Enter(UISprite sprite)
    {
        sprite.color = m_FocusColor;
        sprite.gameObject.SetActive(true);
        Vector3 pos = sprite.transform.localPosition;
        float time = Time.time;
        while (Time.time - time < 0.15f)
        {
            // The offset starts 1024 units to the right, flipped for a negative x scale, and
            // shrinks linearly to zero in 0.15 s; halfway it is 512.
            sprite.transform.localPosition = pos + Vector3.right * 1024f * Mathf.Sign(sprite.transform.localScale.x) * (1f - (Time.time - time) / 0.15f);
            yield return null;
        }
        sprite.transform.localPosition = pos;
    }
    
    void NextDialog()
    {
        if(++m_Index < m_DialogDatas.Count)
        {      
            // A change of uGroup between consecutive entries plays a transition before the new
            // entry.
            if (m_Index >= 1 && m_DialogDatas[m_Index].uGroup != m_DialogDatas[m_Index-1].uGroup)
            {
                Switching.CreateSwitching();
            }      
            
            SetDialog(m_DialogDatas[m_Index]);
        }else{
            // At the end, a transition plays only when the background carries a texture; the
            // generated overlay has none.
            if(m_Background != null && m_Background.mainTexture != null)
            {
                Switching.CreateSwitching();
            } 
            Destroy(this.gameObject);
            g_Instance = null;
        }
    }
    
    void SkipDialog()
    {
        // Setting the index to Count makes the increment in NextDialog exceed it, so the window
        // closes straight away.
        m_Index = m_DialogDatas.Count;
        NextDialog();
    }
}
