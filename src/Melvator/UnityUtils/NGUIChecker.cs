/*
 * Holds an inspector-assigned list of NGUI atlases and has no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Melvator.UnityUtils
{
    public class NGUIChecker : MonoBehaviour 
    {
	    public List<UIAtlas> usingAtlases;
    }
}
