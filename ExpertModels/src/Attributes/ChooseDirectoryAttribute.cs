/*
 * Marker attribute with no data, usable on any target.
 */
using System;

namespace ExpertModels.Attributes;

public class ChooseDirectoryAttribute : Attribute;
