/*
 * Shows a character's current buff state during battle. OnEnable reads the BuffResult attached to
 * the effect. From it, it creates, rebuilds or destroys the attack and defense icons, arrows and
 * round labels above the adventurer. It also spawns or retires three particle objects each for the
 * Seal, Reduce and ResistUp flags. OnUpdate keeps those particles on the adventurer's animation,
 * fades new ones in and retired ones out over the first 0.8 of time, then destroys the retired
 * ones and disables the component. The component removes itself once it holds nothing visible, and
 * OnDestroy destroys what it created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectBuff : EffectBase
{
    // 공격관련 아이콘 상자
	private UISprite m_AtkIcon = null;
	/// <summary>
	/// Up or down arrow beside the attack icon; OnEnable rebuilds it whenever Atk is nonzero, so
	/// its direction follows the current sign of Atk.
	/// </summary>
	private UISprite m_ArrowAtk = null;
	/// <summary>
	/// Label for the attack buff's round count, cloned from the shared buff label and filled in
	/// OnEnable.
	/// </summary>
	private UILabel m_AtkRound = null;	
	
	/// <summary>
	/// Defense counterparts of the three attack elements, handled the same way from Def and placed
	/// to the right of the attack group.
	/// </summary>
	private UISprite m_DefIcon = null;
	private UISprite m_ArrowDef = null;	
	private UILabel m_DefRound = null;
	
	public HashSet<BattleAI.ActionResult> m_AttackResults = new HashSet<BattleAI.ActionResult>();
    // 인장 관련 파티클
    private ParticleRenderer[] m_Seal = new ParticleRenderer[3];
    // 약화 관련 파티클
    private ParticleRenderer[] m_Reduce = new ParticleRenderer[3];
    // 저항상승 관련 파티클
    private ParticleRenderer[] m_ResistUp = new ParticleRenderer[3];
    // Destroy() 대신 잠깐 페이드아웃 시킨 다음 파괴되게 함
    private List<ParticleRenderer> m_GC = new List<ParticleRenderer>();

    public EffectBuff()
    {
    }

	/// <summary>
	/// Runs the per-frame fade and keeps the component only while it still owns something.
	/// bMustDelete starts true, and any non-null UI element, active particle or still-fading
	/// retired particle clears it.
	/// </summary>
	protected override void OnUpdate(float time)
    {
		bool bMustDelete = true;
		if(m_AtkIcon != null) bMustDelete = false;
		if(m_ArrowAtk != null) bMustDelete = false;
		if(m_AtkRound != null) bMustDelete = false;

		if(m_DefIcon != null) bMustDelete = false;
		if(m_ArrowDef != null) bMustDelete = false;
		if(m_DefRound != null) bMustDelete = false;
		
        // Fade-in alpha for active particles is time / 0.8 until 0.8, then opaque; e.g. time 0.4
        // gives alpha 0.5. Particles are created at alpha 0 in OnEnable, so this ramp is what
        // makes them appear.
        Color color = (time > 0.8f)? Color.white : new Color(1.0f, 1.0f, 1.0f, time / 0.8f) ;

        // Every frame each active particle is placed at the animation object's world position plus
        // (0, 60, -5), the same offset OnEnable gives as local position, so it tracks the
        // animation object.
        if (m_Seal[0] != null) {
            m_Seal[0].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Seal[0].material.color = color;
            bMustDelete = false;
        }
        if (m_Seal[1] != null) {
            m_Seal[1].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Seal[1].material.color = color;
            bMustDelete = false;
        }
        if (m_Seal[2] != null) {
            m_Seal[2].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Seal[2].material.color = color;
            bMustDelete = false;
        }
        if (m_Reduce[0] != null) {
            m_Reduce[0].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Reduce[0].material.color = color;
            bMustDelete = false;
        }
        if (m_Reduce[1] != null) {
            m_Reduce[1].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Reduce[1].material.color = color;
            bMustDelete = false;
        }
        if (m_Reduce[2] != null) {
            m_Reduce[2].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_Reduce[2].material.color = color;
            bMustDelete = false;
        }
        if (m_ResistUp[0] != null) {
            m_ResistUp[0].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_ResistUp[0].material.color = color;
            bMustDelete = false;
        }
        if (m_ResistUp[1] != null) {
            m_ResistUp[1].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_ResistUp[1].material.color = color;
            bMustDelete = false;
        }
        if (m_ResistUp[2] != null) {
            m_ResistUp[2].transform.position = m_Adventure.m_Animation.transform.position + new Vector3(0, 60, -5);
            m_ResistUp[2].material.color = color;
            bMustDelete = false;
        }

        // After 0.8 the fade is over: retired particles are destroyed and the component is
        // disabled. Enabling it again runs OnEnable, which re-reads the buff result.
        if (time > 0.8f)
        {
            foreach (ParticleRenderer p in m_GC)
            {
                if (p != null) GameObject.Destroy(p.gameObject);
            }
            m_GC.Clear();

            this.enabled = false;
            // buff일 때는 지우지 않는다 : 다른 버프들 작동되어야
            // turndown, dead일 때는 지운다 : 다른 파매 되어 버리면 빈 효과를 가진 상태로 남아 턴 넘길 때 오류남
            if (GetComponent<EffectDead>())
            {
                // With EffectDead present the component is destroyed even if icons or particles
                // remain, and OnDestroy then removes them.
                bMustDelete = true;
            }
        }
        else
        {
            // Before 0.8 retired particles fade out with the inverse ramp, e.g. time 0.2 gives
            // alpha 0.75, and each one still present keeps the component alive.
            foreach (ParticleRenderer p in m_GC)
            {
                if (p == null) continue;
                p.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - time / 0.8f);
                bMustDelete = false;
            }
        }

        // Destroying the component triggers OnDestroy, which removes whatever UI or particles are
        // still referenced.
        if (bMustDelete) Destroy(this);
	}
	
	/// <summary>
	/// Runs each time the component is enabled. It resets m_fStartTime and brings the visuals in
	/// line with the current BuffResult: it creates what is missing, removes what no longer applies
	/// and reuses the rest, so it can run again on the same object as the buff changes.
	/// </summary>
	void OnEnable ()
    {
		m_fStartTime = Time.time;
		
		// BattleWnd and the adventurer are looked up once and then cached. BattleWnd supplies the
		// cached prefabs to clone and the BattleAI whose Action is used for the round labels.
		if(m_BattleWnd==null)
		{
			m_BattleWnd =  NGUITools.FindInParents<BattleWnd>(gameObject);
		}

        if (m_Adventure == null)
        {
            m_Adventure = GetComponent<AdventurerControll>();
        }

		// Only BuffResult data drives this effect; for any other result, or none, nothing is
		// created and only the start time is reset.
		BattleAI.BuffResult pResult = m_Ar as BattleAI.BuffResult;
		if(pResult == null)
			return;
		
		// Icon and round label exist while Atk is nonzero and are destroyed when it returns to
		// zero; an existing one is reused, not recreated.
		if(m_AtkIcon == null && pResult.Atk != 0)
		{
			m_AtkIcon = (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedAtkIcon);
		}
		else if(m_AtkIcon != null && pResult.Atk == 0)
		{
			GameObject.Destroy(m_AtkIcon.gameObject);
		}
		
		if(m_AtkRound == null && pResult.Atk != 0)
		{
			m_AtkRound = (UILabel)GameObject.Instantiate(m_BattleWnd.m_CachedBuffLabel);
		}
		else if(m_AtkRound != null && pResult.Atk == 0)
		{
			GameObject.Destroy(m_AtkRound.gameObject);
		}
		
		// The arrow is always discarded when Atk is nonzero, so the next block picks up or down
		// anew; e.g. Atk changing from 4 to -2 destroys the up arrow and instantiates the down
		// arrow.
		if(m_ArrowAtk != null && pResult.Atk != 0)
		{
			GameObject.Destroy(m_ArrowAtk.gameObject);
			m_ArrowAtk = null;
		}
		
		if(m_ArrowAtk == null && pResult.Atk>0)
		{
			m_ArrowAtk = (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedUpArrow);
		}
		else if(m_ArrowAtk == null && pResult.Atk<0)
		{
			m_ArrowAtk= (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedDownArrow);
		}
		else if(m_ArrowAtk != null && pResult.Atk == 0)
		{
			GameObject.Destroy(m_ArrowAtk.gameObject);
		}
		
		// The defense elements follow the same rules, driven by Def.
		if(m_DefIcon == null && pResult.Def != 0)
		{
			m_DefIcon = (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedDefIcon);
		}
		else if(m_DefIcon != null && pResult.Def == 0)
		{
			GameObject.Destroy(m_DefIcon.gameObject);
		}
		
		if(m_DefRound == null && pResult.Def != 0)
		{
			m_DefRound = (UILabel)GameObject.Instantiate(m_BattleWnd.m_CachedBuffLabel);
		}
		else if(m_DefRound != null && pResult.Def == 0)
		{
			GameObject.Destroy(m_DefRound.gameObject);
		}
		
		if(m_ArrowDef != null && pResult.Def != 0)
		{
			GameObject.Destroy(m_ArrowDef.gameObject);
			m_ArrowDef = null;
		}
		
		if(m_ArrowDef == null && pResult.Def>0)
		{
			m_ArrowDef = (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedUpArrow);
		}
		else if(m_ArrowDef == null && pResult.Def<0)
		{
			m_ArrowDef= (UISprite)GameObject.Instantiate(m_BattleWnd.m_CachedDownArrow);
		}
		else if(m_ArrowDef != null && pResult.Def == 0)
		{
			GameObject.Destroy(m_ArrowDef.gameObject);
		}
		
		// 위치 잡아주기
		if(m_AtkIcon!=null)
		{
			// Each element is parented to the adventurer so it moves with it. Attack items sit
			// left of centre (x -50 and -20) and defense items right (x 20 and 50), about 115 to
			// 135 units up.
			m_AtkIcon.transform.parent = m_Adventure.transform;
			m_AtkIcon.transform.localPosition = new Vector3(-50.0f,120.0f, -1.0f);
			m_AtkIcon.transform.localScale = new Vector3(33,33,1);
			m_AtkIcon.gameObject.SetActive(true);
		}
		
		if(m_AtkRound!=null)
		{
			m_AtkRound.transform.parent = m_Adventure.transform;
			m_AtkRound.transform.localPosition = new Vector3(-20.0f,115.0f, -2.0f);
			m_AtkRound.gameObject.SetActive(true);
			// Label text is the stored round minus BattleAI.Action, using PosAtkRound when Atk > 0
			// and NegAtkRound otherwise; e.g. PosAtkRound 7 with Action 5 shows 2.
			m_AtkRound.text = pResult.Atk > 0 ? (pResult.PosAtkRound - m_BattleWnd.m_BattleAI.Action).ToString() : (pResult.NegAtkRound - m_BattleWnd.m_BattleAI.Action).ToString();
		}
		
		if(m_ArrowAtk!=null)
		{
			m_ArrowAtk.transform.parent = m_Adventure.transform;
			m_ArrowAtk.transform.localPosition = new Vector3(-20.0f,135.0f, -1.0f);
			m_ArrowAtk.transform.localScale = new Vector3(25,12,1);
			m_ArrowAtk.gameObject.SetActive(true);
		}
		
		
		if(m_DefIcon!=null)
		{
			m_DefIcon.transform.parent = m_Adventure.transform;
			m_DefIcon.transform.localPosition = new Vector3(20.0f,120.0f, -1.0f);
			m_DefIcon.transform.localScale = new Vector3(33,37,1);
			m_DefIcon.gameObject.SetActive(true);
		}
		
		if(m_DefRound!=null)
		{
			m_DefRound.transform.parent = m_Adventure.transform;
			m_DefRound.transform.localPosition = new Vector3(50.0f,115.0f, -2.0f);
			m_DefRound.gameObject.SetActive(true);
			// The defense label uses the same subtraction, with PosDefRound or NegDefRound chosen
			// by the sign of Def.
			m_DefRound.text = pResult.Def > 0 ? (pResult.PosDefRound - m_BattleWnd.m_BattleAI.Action).ToString() : (pResult.NegDefRound - m_BattleWnd.m_BattleAI.Action).ToString();
		}
		
		
		if(m_ArrowDef!=null)
		{
			m_ArrowDef.transform.parent = m_Adventure.transform;
			m_ArrowDef.transform.localPosition = new Vector3(50.0f,135.0f, -1.0f);
			m_ArrowDef.transform.localScale = new Vector3(25,12,1);
			m_ArrowDef.gameObject.SetActive(true);
		}

        // Three particle prefabs per flag are loaded and instantiated only into empty slots, so
        // repeated OnEnable calls while Seal stays true do not duplicate them.
        if (pResult.Seal) {
            if (m_Seal[0] == null) {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0135/par0135"));
                m_Seal[0] = obj.GetComponent<ParticleRenderer>();
                // Starting at alpha 0 lets OnUpdate fade the particle in from time 0.
                m_Seal[0].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Seal[0].transform.parent = m_Adventure.transform;
                m_Seal[0].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Seal[0].gameObject.AddComponent<ParticleScaler>();
                // The particle takes this object's layer so it renders on the same layer as the
                // effect's own object.
                m_Seal[0].gameObject.layer = gameObject.layer;
                m_Seal[0].gameObject.SetActive(true);
            }
            if (m_Seal[1] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0136/par0136"));
                m_Seal[1] = obj.GetComponent<ParticleRenderer>();
                m_Seal[1].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Seal[1].transform.parent = m_Adventure.transform;
                m_Seal[1].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Seal[1].gameObject.AddComponent<ParticleScaler>();
                m_Seal[1].gameObject.layer = gameObject.layer;
                m_Seal[1].gameObject.SetActive(true);
            }
            if (m_Seal[2] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0137/par0137"));
                m_Seal[2] = obj.GetComponent<ParticleRenderer>();
                m_Seal[2].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Seal[2].transform.parent = m_Adventure.transform;
                m_Seal[2].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Seal[2].gameObject.AddComponent<ParticleScaler>();
                m_Seal[2].gameObject.layer = gameObject.layer;
                m_Seal[2].gameObject.SetActive(true);
            }
        }
        else if (!pResult.Seal){
            // When the flag is off, live particles stop emitting and move to m_GC to fade out in
            // OnUpdate. Clearing the slot lets a later true flag spawn fresh ones while the old
            // ones finish fading.
            if (m_Seal[0] != null) { 
                m_Seal[0].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_Seal[0]);
                m_Seal[0] = null;
            }
            if (m_Seal[1] != null) { 
                m_Seal[1].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_Seal[1]);
                m_Seal[1] = null;
            }
            if (m_Seal[2] != null) { 
                m_Seal[2].GetComponent<ParticleEmitter>().emit = false; 
                m_GC.Add(m_Seal[2]);
                m_Seal[2] = null;
            }
        }

        // Reduce particles follow the same spawn and retire steps as Seal, with their own three
        // prefabs.
        if (pResult.Reduce) {
            if (m_Reduce[0] == null) {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0124/par0124"));
                m_Reduce[0] = obj.GetComponent<ParticleRenderer>();
                m_Reduce[0].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Reduce[0].transform.parent = m_Adventure.transform;
                m_Reduce[0].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Reduce[0].gameObject.AddComponent<ParticleScaler>();
                m_Reduce[0].gameObject.layer = gameObject.layer;
                m_Reduce[0].gameObject.SetActive(true);
            }
            if (m_Reduce[1] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0128/par0128"));
                m_Reduce[1] = obj.GetComponent<ParticleRenderer>();
                m_Reduce[1].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Reduce[1].transform.parent = m_Adventure.transform;
                m_Reduce[1].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Reduce[1].gameObject.AddComponent<ParticleScaler>();
                m_Reduce[1].gameObject.layer = gameObject.layer;
                m_Reduce[1].gameObject.SetActive(true);
            }
            if (m_Reduce[2] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0129/par0129"));
                m_Reduce[2] = obj.GetComponent<ParticleRenderer>();
                m_Reduce[2].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_Reduce[2].transform.parent = m_Adventure.transform;
                m_Reduce[2].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_Reduce[2].gameObject.AddComponent<ParticleScaler>();
                m_Reduce[2].gameObject.layer = gameObject.layer;
                m_Reduce[2].gameObject.SetActive(true);
            }
        }
        else if (!pResult.Reduce){
            if (m_Reduce[0] != null) { 
                m_Reduce[0].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_Reduce[0]);
                m_Reduce[0] = null;
            }
            if (m_Reduce[1] != null) { 
                m_Reduce[1].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_Reduce[1]);
                m_Reduce[1] = null;
            }
            if (m_Reduce[2] != null) { 
                m_Reduce[2].GetComponent<ParticleEmitter>().emit = false; 
                m_GC.Add(m_Reduce[2]);
                m_Reduce[2] = null;
            }
        }

        // ResistUp particles follow the same spawn and retire steps, with their own three prefabs.
        if (pResult.ResistUp) {
            if (m_ResistUp[0] == null) {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0145/par0145"));
                m_ResistUp[0] = obj.GetComponent<ParticleRenderer>();
                m_ResistUp[0].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_ResistUp[0].transform.parent = m_Adventure.transform;
                m_ResistUp[0].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_ResistUp[0].gameObject.AddComponent<ParticleScaler>();
                m_ResistUp[0].gameObject.layer = gameObject.layer;
                m_ResistUp[0].gameObject.SetActive(true);
            }
            if (m_ResistUp[1] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0146/par0146"));
                m_ResistUp[1] = obj.GetComponent<ParticleRenderer>();
                m_ResistUp[1].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_ResistUp[1].transform.parent = m_Adventure.transform;
                m_ResistUp[1].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_ResistUp[1].gameObject.AddComponent<ParticleScaler>();
                m_ResistUp[1].gameObject.layer = gameObject.layer;
                m_ResistUp[1].gameObject.SetActive(true);
            }
            if (m_ResistUp[2] == null)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0147/par0147"));
                m_ResistUp[2] = obj.GetComponent<ParticleRenderer>();
                m_ResistUp[2].material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_ResistUp[2].transform.parent = m_Adventure.transform;
                m_ResistUp[2].transform.localPosition = new Vector3(0, 60, -5);
                var Scaler = m_ResistUp[2].gameObject.AddComponent<ParticleScaler>();
                m_ResistUp[2].gameObject.layer = gameObject.layer;
                m_ResistUp[2].gameObject.SetActive(true);
            }
        }
        else if (!pResult.ResistUp){
            if (m_ResistUp[0] != null) { 
                m_ResistUp[0].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_ResistUp[0]);
                m_ResistUp[0] = null;
            }
            if (m_ResistUp[1] != null) { 
                m_ResistUp[1].GetComponent<ParticleEmitter>().emit = false;
                m_GC.Add(m_ResistUp[1]);
                m_ResistUp[1] = null;
            }
            if (m_ResistUp[2] != null) { 
                m_ResistUp[2].GetComponent<ParticleEmitter>().emit = false; 
                m_GC.Add(m_ResistUp[2]);
                m_ResistUp[2] = null;
            }
        }
	}

    /// <summary>
    /// Destroys every object this component created, including retired particles still fading in
    /// m_GC. They are separate instances parented to the adventurer, so removing the component
    /// alone would leave them in the scene.
    /// </summary>
    void OnDestroy()
    {
        if (m_AtkIcon != null)
        {
            GameObject.Destroy(m_AtkIcon.gameObject);
        }

        if (m_ArrowAtk != null)
        {
            GameObject.Destroy(m_ArrowAtk.gameObject);
        }

        if (m_AtkRound != null)
        {
            GameObject.Destroy(m_AtkRound.gameObject);
        }

        if (m_DefIcon != null)
        {
            GameObject.Destroy(m_DefIcon.gameObject);
        }

        if (m_ArrowDef != null)
        {
            GameObject.Destroy(m_ArrowDef.gameObject);
        }

        if (m_DefRound != null)
        {
            GameObject.Destroy(m_DefRound.gameObject);
        }

        foreach (ParticleRenderer p in m_Seal)
        {
            if (p != null) GameObject.Destroy(p.gameObject);
        }

        foreach (ParticleRenderer p in m_Reduce)
        {
            if (p != null) GameObject.Destroy(p.gameObject);
        }

        foreach (ParticleRenderer p in m_ResistUp)
        {
            if (p != null) GameObject.Destroy(p.gameObject);
        }

        foreach (ParticleRenderer p in m_GC)
        {
            if (p != null) GameObject.Destroy(p.gameObject);
        }
    }
    
}
