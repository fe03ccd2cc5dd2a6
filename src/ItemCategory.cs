// Categories below diamond are plain items (their icons are resized and their counts checked);
// diamond and above are currencies and rewards.
public enum ItemCategory
{
    material = 0,
    diamond = 7,
    sp,
    violet,
    random,
}
