/*
 * Hides the assigned detail object at start, then shows or hides it through two parameterless
 * methods.
 */
using UnityEngine;

public class DetailSelfMessageControll : MonoBehaviour {

    public GameObject m_DetailMessega;

    void Start()
    {
        m_DetailMessega.SetActive(false);
    }

    void DetailShow()
    {
        m_DetailMessega.SetActive(true);
    }

    void DetailClose()
    {
        m_DetailMessega.SetActive(false);
    }


}
