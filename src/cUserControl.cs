/*
 * Keeps a lock-guarded table of CUser objects keyed by user sequence number, with lookup,
 * insertion, re-keying and bulk removal. Lookups go through SetUser, which caches the found user
 * in m_pUser so repeated queries for the same user skip the dictionary. Each method that removes
 * entries resets that cache to null, so it does not keep pointing at a removed user. CreateUserSeq
 * hands out increasing numbers from a private counter. Init and Update are empty, and LoadFromFile
 * only flags loading as started and finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class CUserControl : CControl {

	Dictionary<long, CUser> m_dicUser = new Dictionary<long, CUser>();
	/// <summary>
	/// Holds the last user found by SetUser; GetUser, EditUserSeq and the friend helpers read it
	/// right after SetUser returns true.
	/// </summary>
	CUser m_pUser = null; // 탐색용 임시값.
	
	/// <summary>
	/// Counter behind CreateUserSeq; it starts at 0, so the first created sequence is 1.
	/// </summary>
	long m_lUserCount = 0; // Create에 사용.
	
	public CUserControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {	}

	#region init
	/// <summary>
	/// Empties the table and then drops it, so no other method of this class may be called after
	/// OnDestroy.
	/// </summary>
	override public void OnDestroy() {
		ClearUser();
		lock (m_dicUser) {			
			m_dicUser = null;
		}
	}

	/// <summary>
	/// Keys are copied to a list first because a Dictionary cannot be changed while its key
	/// collection is being enumerated.
	/// </summary>
	void ClearUser() {
		lock (m_dicUser) {
			List<long> lstDelete = new List<long>();
			foreach (long listKey in m_dicUser.Keys) {
				lstDelete.Add(listKey);
			}
			for(int i = 0; i < lstDelete.Count; i++) {
				m_dicUser[lstDelete[i]] = null;
				m_dicUser.Remove(lstDelete[i]);
			}
			m_dicUser.Clear();
			m_pUser = null;
		}
	}

	override public void Init() {
		
	}

	override public System.Collections.IEnumerator LoadFromFile() {
		// Returns at once if an earlier call already finished; there is no file to read, so it
		// only marks start and completion.
		if(GetLoadFromFileComplete()) yield break;
		TryLoadFromFile();
		
		LoadFromFileComplete();
	}
	
	#endregion init

	#region update
	public override void Update() {

	}

	/// <summary>
	/// Unlike ClearUser and RemoveAllillusion, this calls OnDestroy on each removed user. Example:
	/// keys {5, 7, 9} with lUserSeq 7 leave only 7; an unknown lUserSeq removes everyone.
	/// </summary>
	public void RemoveUserExceptMe(long lUserSeq) {
		lock (m_dicUser) {
			List<long> lstDelete = new List<long>();
			foreach (long listKey in m_dicUser.Keys) {
				if(listKey != lUserSeq) {
					lstDelete.Add(listKey);
				}
			}
			for(int i = 0; i < lstDelete.Count; i++) {
				m_dicUser[lstDelete[i]].OnDestroy();
				m_dicUser[lstDelete[i]] = null;
				m_dicUser.Remove(lstDelete[i]);
			}
			lstDelete.Clear();
			lstDelete = null;

			m_pUser = null;
		}
	}

  /// <summary>
  /// Does nothing when the old key is absent; if the new key is already used, the indexer
  /// assignment overwrites that entry. SetUser locks the same object again, which Monitor allows on
  /// the same thread.
  /// </summary>
  public void EditUserSeq(long lOldUserSeq, long lNewUserSeq) {
    lock (m_dicUser) {
      if (SetUser(lOldUserSeq) == false) return;
      m_dicUser.Remove(lOldUserSeq);
      m_pUser.lUserSeq = lNewUserSeq;
      m_dicUser[lNewUserSeq] = m_pUser;
    }
  }

	/// <summary>
	/// Returns the user's sequence on insertion and 0 when that sequence is already present,
	/// leaving the existing entry untouched.
	/// </summary>
	public long AddUser(CUser pUser) {
		lock (m_dicUser) {
			if(m_dicUser.ContainsKey(pUser.lUserSeq) == false) {
				m_dicUser.Add(pUser.lUserSeq, pUser);
				return pUser.lUserSeq;
			}
		}
		return 0;
	}

	public CUser GetUser(long lUserSeq) {
		if(SetUser(lUserSeq) == false) return null;
		return m_pUser;
	}

	/// <summary>
	/// On a cache hit it returns true without touching the table; otherwise the cache is cleared
	/// and refilled only when the key exists, so after false m_pUser is null.
	/// </summary>
	public bool SetUser(long lUserSeq) {
		lock (m_dicUser) {
			if(m_pUser != null && m_pUser.lUserSeq == lUserSeq) return true;
			m_pUser = null;
			if(m_dicUser.ContainsKey(lUserSeq)) {
				m_pUser = m_dicUser[lUserSeq];
				return true;
			}
		}
		return false;
	}
	public CUser GetUser(string strID) {		
		if(SetUser(strID) == false) return null;
		return m_pUser;
	}
	/// <summary>
	/// Linear scan comparing strID; when several users share an ID, the first one in enumeration
	/// order is returned.
	/// </summary>
	public bool SetUser(string strID) {
		lock (m_dicUser) {
			if(m_pUser != null && m_pUser.strID == strID) return true;
			m_pUser = null;
			foreach (long listKey in m_dicUser.Keys) {

				if(m_dicUser.ContainsKey(listKey) && m_dicUser[listKey].strID == strID) {
					m_pUser = m_dicUser[listKey];
					return true;
				}
			}
		}
		return false;
	}
	
  /// <summary>
  /// Removes users whose friend type is illusion or division, collecting keys first for the same
  /// enumeration reason as ClearUser.
  /// </summary>
  public void RemoveAllillusion()
  {
    lock (m_dicUser)
    {
      List<long> lstDelete = new List<long>();
      var enumerator = m_dicUser.Keys.GetEnumerator();
      while (enumerator.MoveNext())
      {
        if (m_dicUser[enumerator.Current].eFriendType == CUser.e_FriendType.illusion
            || m_dicUser[enumerator.Current].eFriendType == CUser.e_FriendType.division)
        {
          lstDelete.Add(enumerator.Current);
        }
      }
      for (int i = 0; i < lstDelete.Count; i++)
      {
        m_dicUser[lstDelete[i]] = null;
        m_dicUser.Remove(lstDelete[i]);
      }
      m_pUser = null;
    }
  }

  /// <summary>
  /// Returns false for an unknown key; otherwise clears the cache and removes the entry.
  /// </summary>
  public bool RemoveUser(long lUserSeq) {
		if(SetUser(lUserSeq) == false) return false;

		lock (m_dicUser) {
			m_pUser = null;
			m_dicUser.Remove(lUserSeq);
		}
		
		return true;
	}

	/// <summary>
	/// Removes entries whose stored value is null; m_pUser serves as scratch during the scan and is
	/// reset afterwards.
	/// </summary>
	public void RemoveUserDisconnect() {

		lock (m_dicUser) {
			List<long> lstDelete = new List<long>();
			foreach (long listKey in m_dicUser.Keys) {
				m_pUser = m_dicUser[listKey];
				if(m_pUser == null) {
					lstDelete.Add(listKey);
					continue;
				}
			}
			for(int i = 0; i < lstDelete.Count; i++) {
				m_dicUser.Remove(lstDelete[i]);
			}
			lstDelete.Clear();
			m_pUser = null;
		}
	}

	/// <summary>
	/// Pre-increment means 0, the value AddUser returns on a duplicate, is never produced here.
	/// </summary>
	public long CreateUserSeq() {
		return ++m_lUserCount;
	}

	public int UserCount() {
		lock (m_dicUser) {
			return m_dicUser.Count;
		}
	}

	//========= 편의성 함수.

	public List<long> GetFriendSeq(long lUserSeq) {
		// Collects keys of users whose friend type is list, excluding the given user; the result
		// is empty when lUserSeq is unknown. The scan itself runs outside the lock.
		List<long> lstFriend = new List<long>();
		
		if(SetUser(lUserSeq) == true) {
			foreach (long listKey in m_dicUser.Keys) {
				if(m_dicUser[listKey].eFriendType != CUser.e_FriendType.list) {
					continue;
				}
				if(listKey == m_pUser.lUserSeq) continue;
				lstFriend.Add(listKey);
			}
		}
		return lstFriend;
	}

	/// <summary>
	/// Returns none for an unknown user.
	/// </summary>
	public CUser.e_FriendType GetFriendType(long lUserSeq) {
		if(SetUser(lUserSeq) == true) {
			lock (m_dicUser) {
				return m_pUser.eFriendType;
			}
		}
		return CUser.e_FriendType.none;
	}
	
	/// <summary>
	/// Does nothing for an unknown user.
	/// </summary>
	public void SetFriendType(long lUserSeq, CUser.e_FriendType eFriendType) {
		if(SetUser(lUserSeq) == true) {
			lock (m_dicUser) {
				m_pUser.eFriendType = eFriendType;
			}
		}
	}
	
	
	#region get&set
	/// <summary>
	/// Returns the live dictionary, not a copy; setting it replaces the table but leaves m_pUser as
	/// it was.
	/// </summary>
	public Dictionary<long, CUser> dicUser
	{
		get {
			return m_dicUser;	
		}
		set {
			m_dicUser = value;	
		}
	}
	#endregion get&set
	
	#endregion update
}
