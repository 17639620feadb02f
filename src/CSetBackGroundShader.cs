/*
 * On its first Update, finds the "BackGround" object and reloads each material's shader by name
 * through ResourceSwitcher. It then passes the renderers to the map manager and removes itself, so
 * the work runs once.
 */
using UnityEngine;

public class CSetBackGroundShader : MonoBehaviour 
{
	void Start () 
	{
	}
		
	public void Update () 
	{
		SetBackGroundShader();
	}

	void SetBackGroundShader()
	{
		GameObject obj = GameObject.Find( "BackGround" );
		if( obj == null )
			return;
		
		Renderer[] find_children = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in find_children)
		{
			foreach (Material m in r.materials)
			{
				string k = m.shader.name;
				// Shaders that cannot be loaded keep their current shader and are logged.
				Shader newShader = (Shader)ResourceSwitcher.Load( k,  typeof(Shader) );
				if (newShader != null)
				{
					m.shader = newShader;
				}
				else
				{
					Debug.LogWarning("unable to refresh shader: " + k + " in material " + m.name);
				}
			}
		}

		if( CSingletonMono<CGamePlay>.Instance != null )
		{
			CMapManager pMapManager = (CMapManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_MAP_MANAGER);
			if( pMapManager != null )
				pMapManager.FindBackGround( find_children );
		}

		// Removes only this component, not its GameObject.
		Destroy( this );
	}
}
