/*
 * Holds one pooled game object and its parts for the visual manager. Init reads the parts once per
 * object and records, by name, each material's shader and colour, each particle system's size and
 * emission rate, and each trail's time and widths, so they can be put back later. SetUse marks the
 * visual taken or free and stamps the time it was freed, and Enable shows or hides it. OnDestroy
 * drops the object and part references and clears the saved values and lists, so a later Init on a
 * new object reads everything again.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// 외형: one pooled GameObject (a unit body, an effect, a missile, a UI mark) with the parts the
/// visual manager drives (renderers, particles, trails, colliders, animation), and the shader,
/// particle and trail values it restores them to.
/// </summary>
public class CVisual
{
    /// <summary>
    /// A material's shader name and colour.
    /// </summary>
    public class stShader
    {
        public string strName;
        public Color color;
        /// <summary>
        /// Starts false and is only ever set to true here; nothing in this class clears it.
        /// </summary>
        bool m_bInitAlpha;

        public stShader(string _strName, Color _color)
        {
            strName = _strName;
            color = _color;
        }

        public bool GetInitAlpha()
        {
            return m_bInitAlpha;
        }

        public void SetInitAlpha()
        {
            m_bInitAlpha = true;
        }
    }

    /// <summary>
    /// A particle system's values as the prefab has them.
    /// </summary>
    public class stParticleSystem
    {
        /// <summary>
        /// Filled in Init from the particle system, keyed by its object name.
        /// </summary>
        public float fStartSize;
        public float fEmissionRate;
    }

    /// <summary>
    /// A trail's values as the prefab has them.
    /// </summary>
    public class stTrailRenderer
    {
        /// <summary>
        /// Filled in Init from the trail renderer, keyed by its object name.
        /// </summary>
        public float time;
        public float startWidth;
        public float endWidth;
    }

    public short sVisualIndex;
    public short sParentVisualIndex;
    public List<short> lstChildVisualIndex = new List<short>();
    public string strPath;
    public bool bUnit;
    public bool bAfterEffect;
    public bool bReCycle;
    /// <summary>
    /// Time.time when SetUse(false) last ran; it stays unchanged while the visual is in use.
    /// </summary>
    public float fUseTime;
    /// <summary>
    /// Starts true, so a new visual counts as in use until SetUse(false) is called.
    /// </summary>
    bool m_bUse = true;

    public GameObject pGameObject;
    public Transform pTransform;
    /// <summary>
    /// Defaults to one and is replaced by the object's local scale on the first full Init.
    /// </summary>
    public Vector3 v3Scale = Vector3.one;

    // 부품
    public Animation pAnimation;
    public Animator pAnimator;
    public CAnimatorController pAnimatorController;
    public NavMeshAgent pNavMeshAgent;
    public Rigidbody pRigidbody;
    public Projector pProjector;
    public CRotationToCamera pRotationToCamera;
    public CStunStartPosition pStunStartPosition;
    public List<Renderer> lstRenderer;
    public List<ParticleSystem> lstParticleSystem;
    public List<TrailRenderer> lstTrailRenderer;
    public List<Collider> lstCollider;
    public List<CCollisionProcess> lstCollisionProcess;
    public List<UILabel> lstUILabel;
    public UISprite uiSpriteShadow;
    public UISprite uiSpriteArrow;
    public UISprite uiSprite3v3Mark;
    public Dictionary<string, Transform> dicBipSocket;

    // 복원용 값
    public Dictionary<string, stShader> dicOriginShader = new Dictionary<string, stShader>();
    /// <summary>
    /// Keyed by material name. Init fills this and dicOriginShader with separate stShader objects
    /// holding the same values, so changes made through this dictionary leave the originals intact.
    /// </summary>
    public Dictionary<string, stShader> dicShader = new Dictionary<string, stShader>();
    public Dictionary<string, stParticleSystem> dicSaveParticleSystem = new Dictionary<string, stParticleSystem>();
    public Dictionary<string, stTrailRenderer> dicTrailRenderer = new Dictionary<string, stTrailRenderer>();
    public Dictionary<string, List<Texture>> dicTexturePart;
    public stCardInfo.e_Color eCardColor = stCardInfo.e_Color.none;
    /// <summary>
    /// Starts at fully opaque.
    /// </summary>
    public float fShaderAlpha = 1f;
    public float fDelayRendererEnableTime;

    // 애니메이션
    public List<string> lstAnimation = new List<string>();
    public string strLastAnimation;

    /// <summary>
    /// Reads the parts of pGameObject and keeps their original shader, particle and trail values.
    /// Called when the visual is created and each time a pooled one is reused.
    /// </summary>
    public void Init(string _strPath, bool _bUnit, bool _bAfterEffect)
    {
        strPath = _strPath;
        bUnit = _bUnit;
        bAfterEffect = _bAfterEffect;

        // With no object, only the path and flags are stored.
        if (pGameObject == null)
            return;

        // The guard is lstRenderer, and OnDestroy sets it to null. So only a visual that went
        // through OnDestroy, or was never read, gets its parts read again; a reused one keeps the
        // values from its first Init, including v3Scale.
        if (lstRenderer != null)
            return; // a reused visual already holds its parts

        v3Scale = pTransform.localScale;

        pAnimation = pGameObject.GetComponentInChildren<Animation>();
        pAnimator = pGameObject.GetComponentInChildren<Animator>();
        pAnimatorController = pGameObject.GetComponent<CAnimatorController>();
        pNavMeshAgent = pGameObject.GetComponent<NavMeshAgent>();
        pRigidbody = pGameObject.GetComponent<Rigidbody>();
        pProjector = pGameObject.GetComponentInChildren<Projector>();

        lstRenderer = new List<Renderer>(pGameObject.GetComponentsInChildren<Renderer>(true));
        lstParticleSystem = new List<ParticleSystem>(pGameObject.GetComponentsInChildren<ParticleSystem>(true));
        lstTrailRenderer = new List<TrailRenderer>(pGameObject.GetComponentsInChildren<TrailRenderer>(true));
        lstCollider = new List<Collider>(pGameObject.GetComponentsInChildren<Collider>(true));
        lstCollisionProcess = new List<CCollisionProcess>(pGameObject.GetComponentsInChildren<CCollisionProcess>(true));
        lstUILabel = new List<UILabel>(pGameObject.GetComponentsInChildren<UILabel>(true));

        UISprite[] arrSprite = pGameObject.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < arrSprite.Length; ++i)
        {
            // Names are matched in lower case and by substring, in this order, so a sprite whose
            // name holds both "shadow" and "arrow" counts as the shadow. A later sprite of the
            // same kind replaces an earlier one.
            string strName = arrSprite[i].name.ToLower();
            if (strName.Contains("shadow")) uiSpriteShadow = arrSprite[i];
            else if (strName.Contains("arrow")) uiSpriteArrow = arrSprite[i];
            else if (strName.Contains("3v3")) uiSprite3v3Mark = arrSprite[i];
        }

        dicBipSocket = new Dictionary<string, Transform>();
        Transform[] arrTransform = pGameObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < arrTransform.Length; ++i)
        {
            // Only the first transform of each name is kept, so a duplicate bone name resolves to
            // whichever transform GetComponentsInChildren returns first.
            if (dicBipSocket.ContainsKey(arrTransform[i].name) == false)
                dicBipSocket.Add(arrTransform[i].name, arrTransform[i]);
        }

        for (int i = 0; i < lstRenderer.Count; ++i)
        {
            // Unity's materials property returns the renderer's own instances of its materials.
            Material[] arrMaterial = lstRenderer[i].materials;
            if (arrMaterial == null) continue;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                Material pMaterial = arrMaterial[j];
                // Only the first material of each name is recorded, so same-named materials on
                // other renderers share that one entry.
                if (pMaterial == null || dicOriginShader.ContainsKey(pMaterial.name)) continue;
                string strShader = pMaterial.shader != null ? pMaterial.shader.name : string.Empty;
                // A material without a _Color property is recorded as white.
                Color color = pMaterial.HasProperty("_Color") ? pMaterial.GetColor("_Color") : Color.white;
                dicOriginShader.Add(pMaterial.name, new stShader(strShader, color));
                dicShader.Add(pMaterial.name, new stShader(strShader, color));
            }
        }

        for (int i = 0; i < lstParticleSystem.Count; ++i)
        {
            ParticleSystem pParticle = lstParticleSystem[i];
            // The first particle system of each name wins; same-named ones share its saved values.
            if (dicSaveParticleSystem.ContainsKey(pParticle.name)) continue;
            stParticleSystem sParticle = new stParticleSystem();
            // startSize and emissionRate are the legacy ParticleSystem properties.
            sParticle.fStartSize = pParticle.startSize;
            sParticle.fEmissionRate = pParticle.emissionRate;
            dicSaveParticleSystem.Add(pParticle.name, sParticle);
        }

        for (int i = 0; i < lstTrailRenderer.Count; ++i)
        {
            TrailRenderer pTrail = lstTrailRenderer[i];
            // The first trail of each name wins; same-named trails share its saved values.
            if (dicTrailRenderer.ContainsKey(pTrail.name)) continue;
            stTrailRenderer sTrail = new stTrailRenderer();
            sTrail.time = pTrail.time;
            sTrail.startWidth = pTrail.startWidth;
            sTrail.endWidth = pTrail.endWidth;
            dicTrailRenderer.Add(pTrail.name, sTrail);
        }
    }

    public bool GetUse()
    {
        return m_bUse;
    }

    /// <summary>
    /// Marks the visual in use or free; a freed visual remembers when, so the pool can drop it
    /// after a while.
    /// </summary>
    public void SetUse(bool bUse)
    {
        m_bUse = bUse;
        // Only freeing stamps the time; marking the visual in use leaves fUseTime as it was.
        if (bUse == false)
            fUseTime = Time.time;
    }

    /// <summary>
    /// Shows or hides the object; bRenderer also switches its renderers.
    /// </summary>
    public void Enable(bool bEnable, bool bRenderer = false)
    {
        if (pGameObject == null)
            return;

        // Renderers are switched only when bRenderer is set, so by default they keep their own
        // enabled state across hide and show.
        pGameObject.SetActive(bEnable);

        if (bRenderer && lstRenderer != null)
        {
            for (int i = 0; i < lstRenderer.Count; ++i)
            {
                if (lstRenderer[i] != null)
                    lstRenderer[i].enabled = bEnable;
            }
        }
    }

    public void OnDestroy()
    {
        // Only the references listed here are cleared. pAnimation, pAnimator, pNavMeshAgent,
        // pRigidbody, pProjector and the sprites keep their values.
        pGameObject = null;
        pTransform = null;
        pAnimatorController = null;
        lstRenderer = null;
        lstParticleSystem = null;
        lstTrailRenderer = null;
        lstCollider = null;
        lstCollisionProcess = null;
        lstUILabel = null;
        dicBipSocket = null;
        dicTexturePart = null;
        // The saved-value dictionaries are cleared rather than set to null, because Init adds to
        // them and does not create them.
        dicOriginShader.Clear();
        dicShader.Clear();
        dicSaveParticleSystem.Clear();
        dicTrailRenderer.Clear();
        lstChildVisualIndex.Clear();
        lstAnimation.Clear();
    }
}
