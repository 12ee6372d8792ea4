/*
 * Friend-tab sort keys start at 1, so the default value 0 names no member.
 */
using UnityEngine;

namespace App.Friend.Main
{
    enum FRIEND_TAB
    {
        CLEAR    = 1,  // クリア昇順
        DATE     = 2,  // 時間昇順
    }
}
