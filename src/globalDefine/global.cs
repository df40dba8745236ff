/*
 * Holds process-wide static state and map constants for the game. The showGrid flag is switched by
 * ViewController, and the login fields hold the current user's name and login state. The private
 * constructor means the class is used only through its static members. The constants give block
 * and terrain dimensions in world and grid units.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace globalDefine
{
    public class global
    {
        /// <summary>
        /// Private so no instances can be created.
        /// </summary>
        private global()
        {
        }

        public static bool showGrid { get; set; }
        /// <summary>
        /// Diagonal directions are sums of unit axes, so each has length √2 ≈ 1.414, not 1.
        /// </summary>
        public static Vector2 VECTOR2_LEFT_UP = Vector2.left + Vector2.up;
        public static Vector2 VECTOR2_LEFT_DOWN = Vector2.left + Vector2.down;
        public static Vector2 VECTOR2_RIGHT_UP = Vector2.right + Vector2.up;
        public static Vector2 VECTOR2_RIGHT_DOWN = Vector2.right + Vector2.down;

        public static string userName = string.Empty;
        public static bool pqLogined = false;

        //地图的宽度
        public const float MAP_BLOCK_SCALE = 10f;
        //每块地块的宽度
        public const float BLOCK_WIDTH = 10.0f;
        //每块地块的高度
        public const float BLOCK_HEIGHT = 10.0f;
        //每块地块的半宽
        public const float HALF_BLOCK_WIDTH = BLOCK_WIDTH / 2;
        //每块地块的半高
        public const float HALF_BLOCK_HEIGHT = BLOCK_HEIGHT / 2;
        //世界地图一格地块的宽度
        public const float MAP_BLOCK_WIDTH = 1.0f;
        //世界地图一格地块的高度
        public const float MAP_BLOCK_HEIGHT = 1.0f;
        //地图的大小
        public const int MAP_BLOCK = 1024;
        //一格大地图单元包含几个地形块
        public const int TERRAIN_BLOCK_LINE = 102;
        //单元格数(横着计数)
        public const int PER_LINE = 3;
        //单元格数(竖着计数)
        public const int PER_ROW = 3;
        //总的分块数量
        public const int TOTAL_COUNT = PER_LINE * PER_ROW;

        public const float poolY = 100f;

        // ================== DEFAULT ==============
        public const int BLOCK_COUNT_LANDSCAPE = 1000;
        public const int BLOCK_COUNT_PORTRAIT = 1000;
        public const int MAP_TERRAIN_X_LENGTH = 40;
        public const int MAP_TERRAIN_Y_LENGTH = 40;
        public const int MAP_TERRAIN_BLOCK_WIDTH = 30;
        public const int MAP_TERRAIN_BLOCK_HEIGHT = 30;
        public const int MAP_TERRAIN_BLOCK_NUMBER_X = 40;
        public const int MAP_TERRAIN_BLOCK_NUMBER_Y = 40;
        public const int MAP_TERRAIN_BLOCK_X = 1000;
        public const int MAP_TERRAIN_BLOCK_Y = 1000;
        /// <summary>
        /// Numerically equals MAP_TERRAIN_BLOCK_X × MAP_TERRAIN_BLOCK_WIDTH (1000 × 30) but is
        /// written as a literal, so changing either one does not update it.
        /// </summary>
        public const int MAP_TERRAIN_MAX_X = 30000;
        public const int MAP_TERRAIN_MAX_Y = 30000;
    }
}
