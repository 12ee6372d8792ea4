using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using UnityEngine;
using pumpkin.geom;

public class ProgramaticTextFields : MovieClipOverlayCameraBehaviour {

	MovieClip mc;
	TextField txt;

	void Start(){

		mc = new MovieClip("uniSWF/Examples/Extra examples/ProgramaticTextFields/swf/programaticText.swf:Root");
		stage.addChild (mc);

		// Hold the root clip on its current frame.
		mc.stop ();


		txt = mc.getChildByName<TextField>("txt");

		//change text field font size because complex scaling
		TextFormat fmt = txt.textFormat;
		fmt.fontClassName = null;
		fmt.size = 30;
		// The edited format only takes effect once it is assigned back to the field.
		txt.textFormat = fmt;

		//--create dynamic bmfont textfield

		//Create the text format for the new text field
		fmt = new TextFormat ();
		fmt.font = "Times Bold";
		fmt.color = Color.green;
		fmt.size = 64;

		BitmapTextField dyntxt = new BitmapTextField ();
		dyntxt.width = 500;
		dyntxt.height = 200;
		dyntxt.textFormat = fmt;
		dyntxt.text = "Text set from code";
		dyntxt.y = 100;
		dyntxt.x = 10;
		// INPUT lets the user edit the field.
		dyntxt.type = TextFieldType.INPUT;
		dyntxt.addCharColor (5, 8, Color.cyan);//color the characters from position 5-8 with cyan color
		dyntxt.addCharColor (14, 17, Color.red);//color the characters from position 14-17 with red color
		// Positions 5-17 all lie within the 18 characters of the original text, so the appended
		// part keeps the base colour.
		dyntxt.appendText (", Appended text");

		stage.addChild (dyntxt);

	}
}
