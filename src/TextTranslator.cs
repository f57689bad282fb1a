/*
 * Exposes LabelTranslator under another name and adds no members.
 */
using UnityEngine;

public class TextTranslator : LabelTranslator {}
