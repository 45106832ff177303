/// <summary>
/// Top-level enums naming the options, states and modes used across the map code: alignment,
/// buffer, query and tile states, providers, projections, marker modes, redraw kinds and zoom
/// targets. Each is numbered from zero in declaration order, so reordering members changes any
/// integer value stored or serialized for them.
/// </summary>
public enum OnlineMapsAlign { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
public enum OnlineMapsBufferStatus { wait, working, complete, start, disposed }
public enum OnlineMapsCameraAdjust { maxElevationInArea, centerPointElevation }
public enum OnlineMapsEvents { changedPosition, changedZoom }
public enum OnlineMapsLocationServiceMarkerType { twoD, threeD }
public enum OnlineMapsMarker2DMode { flat, billboard }
public enum OnlineMapsPositionRangeType { center, border }
public enum OnlineMapsProjectionEnum { sphericalMercator, wgs84Mercator }
/// <summary>
/// Only custom has an explicit value; the other providers take 0 through 7, so custom stays 999
/// even if providers are added before it.
/// </summary>
public enum OnlineMapsProviderEnum { arcGis, google, nokia, mapQuest, virtualEarth, openStreetMap, sputnik, aMap, custom = 999 }
public enum OnlineMapsQueryStatus { downloading, success, error, disposed }
public enum OnlineMapsRWTConnectorMode { markerOnPosition, centerOnPosition }
public enum OnlineMapsRWTConnectorPositionMode { transform, coordinates, scenePosition }
public enum OnlineMapsRedrawType { full, area, move, none }
public enum OnlineMapsShowMarkerTooltip { onHover, onPress, always, none }
public enum OnlineMapsSource { Online, Resources, ResourcesAndOnline }
public enum OnlineMapsTarget { texture, tileset }
public enum OnlineMapsTileStatus { none, loading, loaded, loadedFromCache, error, disposed }
public enum OnlineMapsTilesetCheckMarker2DVisibility { pivot, bounds }
public enum OnlineMapsTilesetDrawingMode { meshes, overlay }
public enum OnlineMapsZoomMode { target, center }
