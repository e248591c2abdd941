/*
 * Holds one item's rate, color and notification flag, with helpers to copy them, match by rate and
 * color, treat a rate of 0 as empty, and clear them.
 */
using System;

[Serializable]
public class Item
{
    public int _rate;
    public int _color;

    public bool _noti;

    public void CopyData(Item item)
    {
        _rate = item._rate;
        _color = item._color;
        _noti = item._noti;
    }

    public bool ContainData(Item item)
    {
        if(item._rate == _rate && _color == item._color){
            return true;
        }
        return false;
    }

    public bool IsNull(){
        if(_rate == 0){
            return true;
        }
        return false;
    }

    public void ResetData(){
        _rate = 0;
        _color = 0;
        _noti = false;
    }
}
