using UnityEngine;

/// <summary>
/// Defaults before any choice: no lamp or tonnage, zero wheels, style "x", red body.
/// </summary>
public class TruckInfo
{
    public string lamp = ""; // 车灯
    public string tun = "";//卡车吨数
    public string wheelNumber = "0";//车轮数量
    public string wheelStyle = "x";//车轮型号
    public string bodyColor = "red";//车的颜色
}
