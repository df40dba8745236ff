/*
 * Supplies SLua with the routines that register the game's own C# types so Lua scripts can use
 * them. A single static method, GetBindList, builds an array of delegates, and each delegate
 * points at the static reg method of a Lua_ wrapper class. Each delegate is created once and kept
 * in a private static field, so later calls reuse the same delegate objects while still building a
 * new array. The fields are shared by all callers and all Lua states, and nothing here ever clears
 * them.
 */
namespace SLua {
	using System;

	/// <summary>
	/// LuaBinder marks this class for SLua to pick up as a source of registration routines, and 3
	/// is the order value it is given among such binder classes.
	/// </summary>
	[LuaBinder(3)]
	public class BindCustom {
		/// <summary>
		/// Each of the fields below caches one delegate and stays null until the first GetBindList
		/// call fills it, after which it is never reassigned. Because they are static, the cache
		/// lives as long as the application domain and is shared by every Lua state set up from
		/// this list. A field and its entry in the list go together: adding a wrapped type means
		/// adding both, and a field with no entry would simply stay null.
		/// </summary>
		static Action<IntPtr> cryptDESReg;
		static Action<IntPtr> cryptoBaseReg;
		static Action<IntPtr> fileUtilsReg;
		static Action<IntPtr> httpClientManagerReg;
		static Action<IntPtr> userDefaultReg;
		static Action<IntPtr> cSharpUtilsReg;
		static Action<IntPtr> animationFrameEventReg;
		static Action<IntPtr> shadowScriptReg;
		static Action<IntPtr> troopFrameEventReg;
		static Action<IntPtr> breakPointReg;
		static Action<IntPtr> cameraPathControllerReg;
		static Action<IntPtr> enhanceScrollViewReg;
		static Action<IntPtr> cCombineMeshReg;
		static Action<IntPtr> netCheckerReg;
		static Action<IntPtr> gameDataManagerReg;
		static Action<IntPtr> eventRecordManagerReg;
		static Action<IntPtr> roleShaderChangeReg;
		static Action<IntPtr> zombieSpawnReg;
		static Action<IntPtr> propertyReg;
		static Action<IntPtr> fightSceneManagerReg;
		static Action<IntPtr> actorRendererBaseReg;
		static Action<IntPtr> actorRendererUIReg;
		static Action<IntPtr> fightLordSceneManagerReg;
		static Action<IntPtr> lordGameObjectPreloaderReg;
		static Action<IntPtr> lordSideInfoReg;
		static Action<IntPtr> myTimeToolReg;
		static Action<IntPtr> heroIDFacadeHandleReg;
		static Action<IntPtr> toolsForLuaReg;
		static Action<IntPtr> appEngineReg;
		static Action<IntPtr> arabReverseReg;
		static Action<IntPtr> autoDestructionReg;
		static Action<IntPtr> dontDestroyReg;
		static Action<IntPtr> entryListReg;
		static Action<IntPtr> raycastListReg;
		static Action<IntPtr> vector3ListReg;
		static Action<IntPtr> vector2ListReg;
		static Action<IntPtr> intListReg;
		static Action<IntPtr> luaBehaviourReg;
		static Action<IntPtr> particleAutoDestructionReg;
		static Action<IntPtr> uiGridReg;
		static Action<IntPtr> uiRecycleCellReg;
		static Action<IntPtr> uiTabButtonReg;
		static Action<IntPtr> downloadManagerReg;
		static Action<IntPtr> eventManagerReg;
		static Action<IntPtr> resourceDataReg;
		static Action<IntPtr> resourcePoolManagerReg;
		static Action<IntPtr> assetManagerReg;
		static Action<IntPtr> audioMgrReg;
		static Action<IntPtr> luaDoTweenReg;
		static Action<IntPtr> luaObjectGridReg;
		static Action<IntPtr> luaObjectUtilsReg;
		static Action<IntPtr> luaSceneObjectFindReg;
		static Action<IntPtr> textureManageReg;
		static Action<IntPtr> cSharpMainSceneReg;
		static Action<IntPtr> airControllerReg;
		static Action<IntPtr> buildDataReg;
		static Action<IntPtr> carControllerReg;
		static Action<IntPtr> guideMaskReg;
		static Action<IntPtr> heroShowReg;
		static Action<IntPtr> plotsDataReg;
		static Action<IntPtr> uiFollowReg;
		static Action<IntPtr> worldArmyReg;
		static Action<IntPtr> mainSceneCDReg;
		static Action<IntPtr> sceneLoaderReg;
		static Action<IntPtr> commandMessageReg;
		static Action<IntPtr> commandPackageReg;
		static Action<IntPtr> netCenterReg;
		static Action<IntPtr> blockDrawManagerReg;
		static Action<IntPtr> mapControllerReg;
		static Action<IntPtr> marchLineReg;
		static Action<IntPtr> meshBakerBuildingReg;
		static Action<IntPtr> monsterInfoReg;
		static Action<IntPtr> pathLineReg;
		static Action<IntPtr> viewControllerReg;
		static Action<IntPtr> appsflyerMgrReg;
		/// <summary>
		/// The SDK interface entries have no condition around them. The base one and each
		/// platform-named variant have their own field and entry, so all five routines are in every
		/// list, whichever platform is running.
		/// </summary>
		static Action<IntPtr> sdkInterfaceReg;
		static Action<IntPtr> sdkInterfaceAndroidReg;
		static Action<IntPtr> sdkInterfaceDefaultReg;
		static Action<IntPtr> sdkInterfaceGoogleReg;
		static Action<IntPtr> sdkInterfaceIOSReg;
		/// <summary>
		/// Returns one registration routine per exposed type, 80 in all. Each routine takes the
		/// native Lua state pointer and adds its type to it. The array itself is new on every call,
		/// so callers may reorder or change it without touching the cache. Only the delegates
		/// inside it are shared between calls.
		/// </summary>
		public static Action<IntPtr>[] GetBindList() {
			// Every element uses the same pattern. If the field is null, the assignment turns the
			// static reg method into a new delegate, stores it and yields it as the element;
			// otherwise the stored delegate is used. For example, on the first call cryptDESReg is
			// null, so element 0 becomes a new delegate to Lua_CryptDES.reg and the field keeps
			// it. On the second call element 0 is that same object, so both arrays hold
			// reference-equal delegates. Element order follows the line order, from CryptDES at
			// index 0 to SDKInterfaceIOS at index 79.
			Action<IntPtr>[] list = {
				cryptDESReg ?? (cryptDESReg = global::Lua_CryptDES.reg),
				cryptoBaseReg ?? (cryptoBaseReg = global::Lua_CryptoBase.reg),
				fileUtilsReg ?? (fileUtilsReg = global::Lua_FileUtils.reg),
				httpClientManagerReg ?? (httpClientManagerReg = global::Lua_HttpClientManager.reg),
				userDefaultReg ?? (userDefaultReg = global::Lua_UserDefault.reg),
				cSharpUtilsReg ?? (cSharpUtilsReg = global::Lua_CSharpUtils.reg),
				animationFrameEventReg ?? (animationFrameEventReg = global::Lua_AnimationFrameEvent.reg),
				shadowScriptReg ?? (shadowScriptReg = global::Lua_ShadowScript.reg),
				troopFrameEventReg ?? (troopFrameEventReg = global::Lua_TroopFrameEvent.reg),
				breakPointReg ?? (breakPointReg = global::Lua_BreakPoint.reg),
				cameraPathControllerReg ?? (cameraPathControllerReg = global::Lua_CameraPathController.reg),
				enhanceScrollViewReg ?? (enhanceScrollViewReg = global::Lua_EnhanceScrollView.reg),
				cCombineMeshReg ?? (cCombineMeshReg = global::Lua_CCombineMesh.reg),
				netCheckerReg ?? (netCheckerReg = global::Lua_NetChecker.reg),
				gameDataManagerReg ?? (gameDataManagerReg = global::Lua_GameDataManager.reg),
				eventRecordManagerReg ?? (eventRecordManagerReg = global::Lua_EventRecordManager.reg),
				roleShaderChangeReg ?? (roleShaderChangeReg = global::Lua_RoleShaderChange.reg),
				zombieSpawnReg ?? (zombieSpawnReg = global::Lua_ZombieSpawn.reg),
				propertyReg ?? (propertyReg = global::Lua_Property.reg),
				fightSceneManagerReg ?? (fightSceneManagerReg = global::Lua_FightSceneManager.reg),
				actorRendererBaseReg ?? (actorRendererBaseReg = global::Lua_ActorRendererBase.reg),
				actorRendererUIReg ?? (actorRendererUIReg = global::Lua_ActorRendererUI.reg),
				fightLordSceneManagerReg ?? (fightLordSceneManagerReg = global::Lua_FightLordSceneManager.reg),
				lordGameObjectPreloaderReg ?? (lordGameObjectPreloaderReg = global::Lua_LordGameObjectPreloader.reg),
				lordSideInfoReg ?? (lordSideInfoReg = global::Lua_LordSideInfo.reg),
				myTimeToolReg ?? (myTimeToolReg = global::Lua_MyTimeTool.reg),
				heroIDFacadeHandleReg ?? (heroIDFacadeHandleReg = global::Lua_HeroIDFacadeHandle.reg),
				toolsForLuaReg ?? (toolsForLuaReg = global::Lua_ToolsForLua.reg),
				appEngineReg ?? (appEngineReg = global::Lua_AppEngine.reg),
				arabReverseReg ?? (arabReverseReg = global::Lua_ArabReverse.reg),
				autoDestructionReg ?? (autoDestructionReg = global::Lua_AutoDestruction.reg),
				dontDestroyReg ?? (dontDestroyReg = global::Lua_DontDestroy.reg),
				entryListReg ?? (entryListReg = global::Lua_EntryList.reg),
				raycastListReg ?? (raycastListReg = global::Lua_RaycastList.reg),
				vector3ListReg ?? (vector3ListReg = global::Lua_Vector3List.reg),
				vector2ListReg ?? (vector2ListReg = global::Lua_Vector2List.reg),
				intListReg ?? (intListReg = global::Lua_IntList.reg),
				luaBehaviourReg ?? (luaBehaviourReg = global::Lua_LuaBehaviour.reg),
				particleAutoDestructionReg ?? (particleAutoDestructionReg = global::Lua_ParticleAutoDestruction.reg),
				uiGridReg ?? (uiGridReg = global::Lua_UIGrid.reg),
				uiRecycleCellReg ?? (uiRecycleCellReg = global::Lua_UIRecycleCell.reg),
				uiTabButtonReg ?? (uiTabButtonReg = global::Lua_UiTabButton.reg),
				downloadManagerReg ?? (downloadManagerReg = global::Lua_DownloadManager.reg),
				eventManagerReg ?? (eventManagerReg = global::Lua_EventManager.reg),
				resourceDataReg ?? (resourceDataReg = global::Lua_ResourceData.reg),
				resourcePoolManagerReg ?? (resourcePoolManagerReg = global::Lua_ResourcePoolManager.reg),
				assetManagerReg ?? (assetManagerReg = global::Lua_AssetManager.reg),
				audioMgrReg ?? (audioMgrReg = global::Lua_AudioMgr.reg),
				luaDoTweenReg ?? (luaDoTweenReg = global::Lua_LuaDoTween.reg),
				luaObjectGridReg ?? (luaObjectGridReg = global::Lua_LuaObjectGrid.reg),
				luaObjectUtilsReg ?? (luaObjectUtilsReg = global::Lua_LuaObjectUtils.reg),
				luaSceneObjectFindReg ?? (luaSceneObjectFindReg = global::Lua_LuaSceneObjectFind.reg),
				textureManageReg ?? (textureManageReg = global::Lua_TextureManage.reg),
				cSharpMainSceneReg ?? (cSharpMainSceneReg = global::Lua_CSharpMainScene.reg),
				airControllerReg ?? (airControllerReg = global::Lua_AirController.reg),
				buildDataReg ?? (buildDataReg = global::Lua_BuildData.reg),
				carControllerReg ?? (carControllerReg = global::Lua_CarController.reg),
				guideMaskReg ?? (guideMaskReg = global::Lua_GuideMask.reg),
				heroShowReg ?? (heroShowReg = global::Lua_HeroShow.reg),
				plotsDataReg ?? (plotsDataReg = global::Lua_PlotsData.reg),
				uiFollowReg ?? (uiFollowReg = global::Lua_UIFollow.reg),
				worldArmyReg ?? (worldArmyReg = global::Lua_WorldArmy.reg),
				mainSceneCDReg ?? (mainSceneCDReg = global::Lua_MainSceneCD.reg),
				sceneLoaderReg ?? (sceneLoaderReg = global::Lua_SceneLoader.reg),
				commandMessageReg ?? (commandMessageReg = global::Lua_CommandMessage.reg),
				commandPackageReg ?? (commandPackageReg = global::Lua_CommandPackage.reg),
				netCenterReg ?? (netCenterReg = global::Lua_NetCenter.reg),
				blockDrawManagerReg ?? (blockDrawManagerReg = global::Lua_BlockDrawManager.reg),
				mapControllerReg ?? (mapControllerReg = global::Lua_MapController.reg),
				marchLineReg ?? (marchLineReg = global::Lua_MarchLine.reg),
				meshBakerBuildingReg ?? (meshBakerBuildingReg = global::Lua_MeshBakerBuilding.reg),
				monsterInfoReg ?? (monsterInfoReg = global::Lua_MonsterInfo.reg),
				pathLineReg ?? (pathLineReg = global::Lua_PathLine.reg),
				viewControllerReg ?? (viewControllerReg = global::Lua_ViewController.reg),
				appsflyerMgrReg ?? (appsflyerMgrReg = global::Lua_AppsflyerMgr.reg),
				sdkInterfaceReg ?? (sdkInterfaceReg = global::Lua_SDKInterface.reg),
				sdkInterfaceAndroidReg ?? (sdkInterfaceAndroidReg = global::Lua_SDKInterfaceAndroid.reg),
				sdkInterfaceDefaultReg ?? (sdkInterfaceDefaultReg = global::Lua_SDKInterfaceDefault.reg),
				sdkInterfaceGoogleReg ?? (sdkInterfaceGoogleReg = global::Lua_SDKInterfaceGoogle.reg),
				sdkInterfaceIOSReg ?? (sdkInterfaceIOSReg = global::Lua_SDKInterfaceIOS.reg)
			};
			// No type is registered here. The routines run only when the caller invokes them with
			// a Lua state pointer, so building the list changes no state. The caller gets the only
			// reference to this array, since nothing here keeps it.
			return list;
		}
	}
}
