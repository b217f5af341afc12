namespace Lornetro
{
    // Where a battle camera is placed when it becomes active (CameraManager.SetCDSpecifics)
    public enum CameraPositionType
    {
        CasterDynamic,
        TargetDynamic,
        CasterStatic,
        CasterRespectTarget,
        TargetStatic,
        TargetRespectCaster,
        WorldStatic,
        CasterStaticHead,
        TargetStaticHead,
        CasterDynamicHead,
        TargetDynamicHead,
        CasterStaticWithRotation,
    }
}
