using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ClaudeWidget;

// 语言列表里名称前的小国旗，用 WPF 形状直接画，不依赖图片资源
public static class FlagFactory
{
    private const double W = 20, H = 14;

    public static FrameworkElement Create(string code)
    {
        FrameworkElement flag = code switch
        {
            "ru" => Stripes(false, ("#FFFFFF", 1), ("#0039A6", 1), ("#D52B1E", 1)),
            "es" => Stripes(false, ("#AA151B", 1), ("#F1BF00", 2), ("#AA151B", 1)),
            "de" => Stripes(false, ("#000000", 1), ("#DD0000", 1), ("#FFCE00", 1)),
            "fr" => Stripes(true, ("#0055A4", 1), ("#FFFFFF", 1), ("#EF4135", 1)),
            "pt" => Stripes(true, ("#006600", 2), ("#FF0000", 3)),
            "uk" => Stripes(false, ("#0057B7", 1), ("#FFD700", 1)),
            "en" => English(),
            "zh" => Chinese(),
            _ => new Grid { Background = Theme.Solid("#8E8E93") },
        };
        flag.Width = W;
        flag.Height = H;
        // Slightly rounded corners; the clip also trims the shapes drawn inside.
        flag.Clip = new RectangleGeometry(new Rect(0, 0, W, H), 2, 2);
        return flag;
    }

    private static Grid Stripes(bool vertical, params (string Color, double Weight)[] stripes)
    {
        var grid = new Grid();
        for (int i = 0; i < stripes.Length; i++)
        {
            var size = new GridLength(stripes[i].Weight, GridUnitType.Star);
            var stripe = new Rectangle { Fill = Theme.Solid(stripes[i].Color) };
            if (vertical)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                Grid.SetColumn(stripe, i);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
                Grid.SetRow(stripe, i);
            }
            grid.Children.Add(stripe);
        }
        return grid;
    }

    // 蓝底 + 白边红十字
    private static Grid English()
    {
        var grid = new Grid { Background = Theme.Solid("#012169") };
        grid.Children.Add(new Rectangle { Fill = Theme.Solid("#FFFFFF"), Height = 4 });
        grid.Children.Add(new Rectangle { Fill = Theme.Solid("#FFFFFF"), Width = 5 });
        grid.Children.Add(new Rectangle { Fill = Theme.Solid("#C8102E"), Height = 2 });
        grid.Children.Add(new Rectangle { Fill = Theme.Solid("#C8102E"), Width = 2.5 });
        return grid;
    }

    // 红底 + 左上角黄色五角星
    private static Canvas Chinese()
    {
        var star = new Polygon { Fill = Theme.Solid("#FFDE00") };
        for (int i = 0; i < 10; i++)
        {
            double r = i % 2 == 0 ? 3.2 : 1.3;
            double a = -Math.PI / 2 + i * Math.PI / 5;
            star.Points.Add(new Point(4.5 + r * Math.Cos(a), 4 + r * Math.Sin(a)));
        }
        var canvas = new Canvas { Background = Theme.Solid("#DE2910") };
        canvas.Children.Add(star);
        return canvas;
    }
}
