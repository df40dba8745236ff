/*
 * Helpers for moving objects on the world map. ArmyToWard turns a move between two world points
 * into a numbered facing from its screen-space direction. PointRotate turns a vector by fixed
 * Euler angles, and SetFrameAniToWard writes a facing number into every vertex of a mesh's second
 * UV set.
 */
using UnityEngine;
using SLua;

[CustomLuaClassAttribute]
public class WorldArmy
{
    public WorldArmy()
    { 
                
    }

    public static int ArmyToWard(Vector3 finishCoords , Vector3 beginCoords)
    {
        int sign = 0;
        //根据相机处理兵马转向角度的偏移
        sign = finishCoords.z - Camera.main.transform.position.z > 0 ? 1 : -1;
        Vector3 newFinishCoords = sign * LuaSceneObjectFind.WorldToScreenPoint(finishCoords);

        //根据相机处理兵马转向角度的偏移
        sign = beginCoords.z - Camera.main.transform.position.z > 0 ? 1 : -1;
        Vector3 newBeginCoords = sign * LuaSceneObjectFind.WorldToScreenPoint(beginCoords);

        //初始化方向
        Vector2 mDirvec = new Vector2(newFinishCoords.x - newBeginCoords.x, newFinishCoords.y - newBeginCoords.y);

        //默认兵马方向
        //初始化方向
        //判断上下
        float angle = Vector2.Angle(Vector2.up, mDirvec);
        //向左取反
        if (mDirvec.x <= 0)
            angle = 360 - angle;

        // Angle 100 gives 2.22, remainder 10 adds 1, result 3; angle 130 gives 2.89, remainder 40
        // adds 2, result 4. Results run from 1 to 9.
        float n = angle / 45;

        var t = angle % 45;
        if (t > 22.5)
            n += 2;
        else
            n += 1;

        //本来是8方向
        return (int)n;
    }
    
    public static Vector3 PointRotate(Vector3 Point)
    {
        //旋转45度
        Quaternion rot = Quaternion.Euler(new Vector3(45, 45, 0));
        // Unity applies the Euler angles about z, then x, then y.
        var point = rot * Point;
        return point;
    }

    //UV动画
    public static void SetFrameAniToWard(int objIndex, int Toward)
    {
        GameObject targetObj = Singleton<ObjectIndexManager>.Instance.GetGameObjectByIndex(objIndex);
        if (targetObj != null)
        {
            //起始坐标动画
            Mesh seatMesh = targetObj.GetComponent<MeshFilter>().mesh;
            int vertexCount = seatMesh.vertices.Length;
            Vector2[] uv2 = new Vector2[vertexCount];
            for (int index = 0; index < vertexCount; ++index)
                uv2[index] = new Vector2(Toward, Toward);
            seatMesh.uv2 = uv2;
        }
    }
}
