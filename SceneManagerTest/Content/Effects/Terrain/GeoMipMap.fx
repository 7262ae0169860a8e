// Placeholder for the GeoMipMap effect: the XNA stand-in does not compile shaders.
