/*
 * Wraps a FocusChange value as a CommunityToolkit ValueChangedMessage so it can travel through
 * that toolkit's messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace de.brasavik.qualanor.aldaria.mobile.DataObjects.Messages;

public class SpulennummerEntyFocusMessage(FocusChange value) : ValueChangedMessage<FocusChange>(value)
{
}
