/*
 * Root cell and length of a group; -1 means unset; IsValid needs row or column set.
 */
using UnityEngine;

public class TempGroupInfo
{
    public int RootRow = -1;
    public int RootCol = -1;
    public int GroupLength = -1;

    public TempGroupInfo()
    {
    }

    public bool IsValid()
    {
        if(RootRow == -1 && RootCol == -1)
            return false;

        return true;
    }
}
