/*
 * Each frame, reads Shader.globalMaximumLOD and sets every listed GameObject active only when the
 * flag for that exact LOD (210, 220, 230, 240 or 250) is set; any other LOD value deactivates them
 * all.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackQualityLevelActivate : MonoBehaviour {
  public List<GameObject> controlledGameObjects=new List<GameObject>();
  public bool activeInShaderLOD210=false;
  public bool activeInShaderLOD220=false;
  public bool activeInShaderLOD230=false;
  public bool activeInShaderLOD240=false;
  public bool activeInShaderLOD250=false;
  
  void Update () {
    int shaderLOD=Shader.globalMaximumLOD;
    bool active=false;
    if(shaderLOD==210){
      active = activeInShaderLOD210;
    }else if(shaderLOD==220){
      active = activeInShaderLOD220;
    }else if(shaderLOD==230){
      active = activeInShaderLOD230;
    }else if(shaderLOD==240){
      active = activeInShaderLOD240;
    }else if(shaderLOD==250){
      active = activeInShaderLOD250;
    }
    for(int i=0; i<controlledGameObjects.Count; i++){
      // SetActive is called only when hierarchy activity differs from the target, but an object
      // under an inactive parent still differs when active is true, so it is set again every
      // frame.
      if(controlledGameObjects[i].activeInHierarchy!=active){
        controlledGameObjects[i].SetActive(active);
      }
    }
     
  }
}
