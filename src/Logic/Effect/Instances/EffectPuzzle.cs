using UnityEngine;

// A hero's puzzle skill went off: its cut-in plays (after any cut-in already playing), and the battle waits until it is over.
public class EffectPuzzle : EffectBase {

    private bool m_Playing = false;
    private int m_Frames = 0;

    protected override void OnStart() {
        BattleAI.PuzzleResult pr = m_Ar as BattleAI.PuzzleResult;
        if (pr == null || pr.magicdata == null) {
            Destroy(this);
        }
    }

    protected override void OnUpdate(float time) {
        if (!m_Playing) {
            if (AdventurerControll.Casting) {
                return;
            }
            m_Playing = true;
            m_BattleWnd.StartCoroutine(m_Adventure.PuzzleCutin((m_Ar as BattleAI.PuzzleResult).magicdata));
        } else if (++m_Frames > 1 && !AdventurerControll.Casting) {
            Destroy(this);
        }
    }
}
