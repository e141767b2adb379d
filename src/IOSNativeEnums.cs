/// <summary>
/// Enums for native iOS features: Game Center, pickers, dialogs, gallery images, purchases and ads.
/// Each member has an explicit number, so the number, not the declaration order, defines its value.
/// </summary>
public enum GCBoardTimeSpan
{
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

/// <summary>
/// FRIENDS is 0 and the default, not GLOBAL.
/// </summary>
public enum GCCollectionType
{
    GLOBAL = 1,
    FRIENDS = 0
}

public enum GameCenterDataSendType
{
    RELIABLE = 0,
    UNRELIABLE = 1
}

public enum IOSDateTimePickerMode
{
    Time = 1,
    Date = 2,
    DateAndTime = 3,
    CountdownTimer = 4
}

public enum IOSDialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4
}

public enum IOSGalleryLoadImageFormat
{
    PNG = 0,
    JPEG = 1
}

/// <summary>
/// Values start at 0 and run without gaps to 5.
/// </summary>
public enum IOSTransactionErrorCode
{
    SKErrorUnknown = 0,
    SKErrorClientInvalid = 1,
    SKErrorPaymentCancelled = 2,
    SKErrorPaymentInvalid = 3,
    SKErrorPaymentNotAllowed = 4,
    SKErrorStoreProductNotAvailable = 5
}

public enum InAppPurchaseState
{
    Purchased = 0,
    Failed = 1,
    Deferred = 2,
    Restored = 3
}

public enum iAdGravity
{
    TOP = 0,
    BOTTOM = 1
}
