/*
 * Immutable record pairing a model type with an icon key and a display label.
 */
using Avalonia.Controls;
using System;

namespace TrayIcon.Util;

public record ListItemTemplate(Type ModelType, string IconKey, string Label);
