/*
 * Per-pixel callback given x, y and a color map index that returns a ColorMapResultEnum.
 */
namespace Alsaren.DataManager.Render;

public delegate ColorMapResultEnum ColorMapFilter(int x, int y, int colorMapIndex);
